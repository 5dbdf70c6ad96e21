/*
 * Clickable rune slot in the crafting panel: it raises OnClicked with itself when clicked, unless
 * its lock overlay is showing. Lock, Unlock, Select and Deselect let an owner toggle the lock
 * overlay and the selection marker, and switch the image tint between white and the non-selected
 * colour.
 */
using System;
using ElleLia.VF.Rune.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace ElleLia.VF.Rune.Presentation
{
    internal class RunesCraftingUiRune : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private RuneSchemeSO _runeScheme;
        [SerializeField] private Image _icon;
        [SerializeField] private Color _nonSelectedColor;

        [SerializeField] private GameObject _lockObject;
        [SerializeField] private GameObject _selection;
        [SerializeField] private Image _runeImage;

        public RuneSchemeSO Scheme => _runeScheme;

        internal event Action<RunesCraftingUiRune> OnClicked;

        public void OnPointerClick(PointerEventData p_eventData)
        {
            // The active state of the lock object serves as the locked flag, so clicks on a locked
            // rune never reach listeners.
            if (_lockObject.activeSelf) return;
            OnClicked?.Invoke(this);
        }

        internal void Lock()
        {
            _lockObject.SetActive(true);
        }

        internal void Unlock()
        {
            _lockObject.SetActive(false);
        }

        internal void Select()
        {
            _selection.SetActive(true);
            _runeImage.color = Color.white;
        }

        internal void Deselect()
        {
            _selection.SetActive(false);
            _runeImage.color = _nonSelectedColor;
        }

        private void Editor_RuneChanged()
        {
        }
    }
}
