/*
 * One aett group on the rune table: it owns an array of rune buttons, tracks which one is
 * selected, and drives the shared confirm button's alpha and interactable state. Initialize
 * subscribes to rune clicks and stores the rune-count function. Activate then binds the aett
 * controller matching the serialized scheme and refreshes every rune. Selection changes are
 * reported through OnAettRuneSelected and OnAettRuneDeselected, whose bool tells listeners whether
 * to play a sound.
 */
using System;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace ElleLia.VF.Rune.Presentation
{
    public class RunesTableUIAett : MonoBehaviour
    {
        [SerializeField] private RunesAettSchemeSO _aettScheme;
        [SerializeField] private RunesTableUIRune[] _runes;
        [SerializeField] private GameObject _lock;
        [SerializeField] private GameObject _selection;

        private Func<RuneSchemeSO, int> _countRuneFunc;

        private AettController _aettController;

        private CanvasGroup _confirmButtonGroup;
        private RunesTableUIRune _selectedRune;
        private Button _confirmButton;

        private const float DISABLED_ALPHA = 0.4f;

        internal AettController AettController => _aettController;
        internal RunesTableUIRune SelectedRune => _selectedRune;
        internal GameObject Lock => _lock;
        internal GameObject Selection => _selection;

        public RunesAettSchemeSO AettScheme => _aettScheme;

        public event Action<RunesTableUIAett, RunesTableUIRune> OnAettRuneSelected;
        public event Action<RunesTableUIAett, bool> OnAettRuneDeselected;

        internal void Initialize(Func<RuneSchemeSO, int> p_countRuneFunc)
        {
            _countRuneFunc = p_countRuneFunc;

            foreach (var rune in _runes) rune.OnClicked += RuneClickedHandler;
        }

        internal void Dispose()
        {
            foreach (var rune in _runes) rune.OnClicked -= RuneClickedHandler;
        }

        internal void Activate(IRunesSceneManager p_runesManager, Button p_confirmButton,
            CanvasGroup p_group)
        {
            _aettController = p_runesManager.GetAettController(_aettScheme);
            _confirmButtonGroup = p_group;
            _confirmButton = p_confirmButton;

            UpdateElements();
        }

        /// <summary>
        /// Clears the selection marker without touching the confirm button or firing any event.
        /// </summary>
        internal void Deactivate()
        {
            if (_selectedRune != null)
            {
                _selectedRune.Selection.SetActive(false);
                _selectedRune = null;
            }
        }

        internal void UpdateElements(bool p_deselect = false)
        {
            // With p_deselect set, the current selection is dropped, the confirm button is hidden
            // and a deselect is raised with sound off.
            if (p_deselect)
            {
                _selectedRune?.Selection.SetActive(false);
                _selectedRune = null;
                _confirmButtonGroup.alpha = 0;
                OnAettRuneDeselected?.Invoke(this, false);
            }

            foreach (var rune in _runes)
            {
                var hasRune = _aettController.HasRuneAttached(rune.Scheme);
                // IsFinished comes from the controller, so runes that are already attached ignore
                // clicks in RunesTableUIRune.
                rune.IsFinished = hasRune;
                rune.UpdateValues(hasRune, _aettController.IsLocked, _countRuneFunc.Invoke(rune.Scheme));
            }
        }

        private void RuneClickedHandler(RunesTableUIRune p_uiRune)
        {
            // Clicking the selected rune again deselects it, and hides and disables the confirm
            // button.
            if (_selectedRune == p_uiRune)
            {
                _selectedRune.Selection.SetActive(false);
                _selectedRune = null;
                _confirmButtonGroup.alpha = 0;
                _confirmButton.interactable = false;
                OnAettRuneDeselected?.Invoke(this, true);
            }
            else
            {
                _selectedRune?.Selection.SetActive(false);
                _selectedRune = p_uiRune;

                _selectedRune.Selection.SetActive(true);
                OnAettRuneSelected?.Invoke(this, _selectedRune);

                // For an unfinished rune the confirm button depends on the held count: with 3
                // runes the alpha is 1 and the button is interactable, and with 0 it shows at
                // DISABLED_ALPHA (0.4) but cannot be pressed. A finished rune hides the button.
                if (!_selectedRune.IsFinished)
                {
                    _confirmButtonGroup.alpha = _countRuneFunc.Invoke(p_uiRune.Scheme) > 0 ? 1f : DISABLED_ALPHA;
                    _confirmButton.interactable = _countRuneFunc.Invoke(p_uiRune.Scheme) > 0;
                }
                else
                {
                    _confirmButtonGroup.alpha = 0;
                    _confirmButton.interactable = false;
                }
            }
        }
    }
}
