/*
 * One aett group in the rune crafting panel: a lock overlay driven by its AettController and a
 * fixed set of rune buttons. Initialize must run first, since UpdateValues reads the controller
 * and the unlock test stored there; rune clicks keep one selected rune in the group and are passed
 * up through OnRuneSelected.
 */
using System;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Rune.Presentation
{
    class RunesCraftingUiAett : MonoBehaviour
    {
        [SerializeField]
        private RunesAettSchemeSO _aettScheme;
        [SerializeField]
        private TextMeshProUGUI _nameText;
        [SerializeField]
        private RunesCraftingUiRune[] _runes;
        [SerializeField]
        private GameObject _lockObject;

        private AettController _aettController;
        private Func<RuneSchemeSO, bool> _isRuneUnlockedFunc;
        private RunesCraftingUiRune _currentRune;

        public RunesAettSchemeSO AettScheme => _aettScheme;
        internal event Action<RunesCraftingUiAett, RunesCraftingUiRune> OnRuneSelected;

        internal void Initialize(AettController p_aettController, Func<RuneSchemeSO, bool> p_isRuneUnlocked)
        {
            _aettController = p_aettController;
            _isRuneUnlockedFunc = p_isRuneUnlocked;
            foreach (RunesCraftingUiRune rune in _runes) rune.OnClicked += RuneClickedHandler;
        }

        internal void Dispose()
        {
            foreach (RunesCraftingUiRune rune in _runes) rune.OnClicked -= RuneClickedHandler;
            // Clearing the event also drops the handler that Aetts attached in its Initialize.
            OnRuneSelected = null;
        }

        internal void UpdateValues()
        {
            if (_aettController.IsLocked) Lock();
            else Unlock();
            foreach (RunesCraftingUiRune rune in _runes)
            {
                // Unlocked runes are also deselected on every refresh; locked ones only get Lock.
                if (_isRuneUnlockedFunc(rune.Scheme))
                {
                    rune.Unlock();
                    rune.Deselect();
                }
                else rune.Lock();
            }
        }

        internal void Lock() => _lockObject.SetActive(true);

        internal void Unlock() => _lockObject.SetActive(false);

        private void RuneClickedHandler(RunesCraftingUiRune p_rune)
        {
            // Clicking the current rune again deselects and reselects it and raises the event
            // again.
            _currentRune?.Deselect();
            _currentRune = p_rune;
            _currentRune.Select();
            OnRuneSelected?.Invoke(this, _currentRune);
        }
    }
}
