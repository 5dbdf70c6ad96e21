/*
 * Rune button on the rune table: it forwards clicks through OnClicked. It also redraws its label,
 * icon, lock overlay, attached marker and interactable state from values the owning aett supplies.
 */
using System;
using ElleLia.VF.Rune.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace ElleLia.VF.Rune.Presentation
{
    public class RunesTableUIRune : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private RuneSchemeSO _scheme;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private GameObject _selection;
        [SerializeField] private GameObject _filledSelection;
        [SerializeField] private GameObject _lockObject;
        [SerializeField] private Button _button;

        internal bool IsFinished;

        public Button Button => _button;
        public GameObject Selection => _selection;
        public RuneSchemeSO Scheme => _scheme;

        internal event Action<RunesTableUIRune> OnClicked;

        public void OnPointerClick(PointerEventData p_eventData)
        {
            // Finished runes ignore clicks, and so do locked ones, because their button is
            // non-interactable.
            if (IsFinished || !_button.interactable) return;
            OnClicked?.Invoke(this);
        }

        internal void UpdateValues(bool p_isRuneAttached, bool p_isLocked = false, int p_currentAmount = 0)
        {
            // The label shows the name with the held count, for example "Name (3)". The selection
            // marker is always reset here, so a redraw drops any visible selection.
            _label.text = $"{_scheme.Data.Name} ({p_currentAmount})";
            _icon.sprite = _scheme.Data.Icon;
            _lockObject.gameObject.SetActive(p_isLocked);
            _filledSelection.gameObject.SetActive(p_isRuneAttached);
            _button.interactable = !p_isLocked;
            _selection.gameObject.SetActive(false);
        }
    }
}
