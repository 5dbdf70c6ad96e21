/*
 * Coordinates the rune crafting panel's aett groups as one picker. The constructor collects every
 * RunesCraftingUiAett under the element once; Initialize binds each to its AettController from the
 * runes scene manager and listens for rune picks; Update clears the shared selection and refreshes
 * lock states; Dispose detaches every aett. Only one rune is current across all aetts, and each
 * pick is passed on through OnRuneSelected.
 */
using System;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;

namespace ElleLia.VF.Rune.Presentation
{
    class RunesCraftingPresentation  
    {
        internal class Aetts
        {
            private readonly UiElement _uiElement;
            private readonly IRunesSceneManager _runesManager;

            private readonly RunesCraftingUiAett[] _aetts;
            private RunesCraftingUiRune _currentRune;

            public event Action<RunesCraftingUiAett, RunesCraftingUiRune> OnRuneSelected;
            public RunesCraftingUiRune CurrentRune => _currentRune;

            public Aetts(UiElement p_uiElement, IRunesSceneManager p_runesManager)
            {
                _uiElement = p_uiElement;
                _runesManager = p_runesManager;
                // Collected once here, so aetts added under the element later are not managed.
                _aetts = _uiElement.Transform.GetComponentsInChildren<RunesCraftingUiAett>();
            }

            public void Initialize(Func<RuneSchemeSO, bool> p_knowsRuneFunc)
            {
                foreach (RunesCraftingUiAett aett in _aetts)
                {
                    AettController aettController = _runesManager.GetAettController(aett.AettScheme);
                    aett.Initialize(aettController, p_knowsRuneFunc);
                    aett.OnRuneSelected += RuneSelectedHandler;
                }
            }

            public void Dispose()
            {
                foreach (RunesCraftingUiAett aett in _aetts) aett.Dispose();
            }

            public void Update()
            {
                if (_currentRune != null)
                {
                    _currentRune.Deselect();
                    _currentRune = null;
                }
                foreach (RunesCraftingUiAett aett in _aetts) aett.UpdateValues();
            }

            private void RuneSelectedHandler(RunesCraftingUiAett p_aett, RunesCraftingUiRune p_rune)
            {
                // The previous rune may belong to a different aett, which is why it is deselected
                // here as well as inside its own aett.
                _currentRune?.Deselect();
                _currentRune = p_rune;
                OnRuneSelected?.Invoke(p_aett, p_rune);
            }
        }
    }
}
