/*
 * Asset that creates the rune table panel controller. It packs its four serialized Wwise events
 * for confirm, select, exit and deselect into a sound collection, which is passed with the base
 * data by reference.
 */
using AK.Wwise;
using ElleLia.Core.UI.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Rune/Runes Table Panel Controller Scheme", fileName = "RunesTable_Controller_Scheme")]
    public class RunesTableUIControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField] private Event _confirmButtonSFX;
        [SerializeField] private Event _selectButtonSFX;
        [SerializeField] private Event _exitButtonSFX;
        [SerializeField] private Event _deselectButtonSFX;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
        {
            RunesTableUIPanelSFXCollection sfxCollection = new(_confirmButtonSFX, _selectButtonSFX, _exitButtonSFX,
                _deselectButtonSFX);
            return new RunesTableUIController(ref p_baseData, sfxCollection);
        }
    }

    /// <summary>
    /// Carries the four button sound events into the controller; the select and deselect events are
    /// posted by the Aetts presenter when a rune is picked or dropped.
    /// </summary>
    public class RunesTableUIPanelSFXCollection
    {
        public Event ConfirmButtonSFX;
        public Event SelectButtonSFX;
        public Event ExitButtonSFX;
        public Event DeselectButtonSFX;

        public RunesTableUIPanelSFXCollection(Event p_confirmButtonSFX, Event p_selectButtonSFX, Event p_exitButtonSFX,
            Event p_deselectButtonSFX)
        {
            ConfirmButtonSFX = p_confirmButtonSFX;
            SelectButtonSFX = p_selectButtonSFX;
            ExitButtonSFX = p_exitButtonSFX;
            DeselectButtonSFX = p_deselectButtonSFX;
        }
    }
}
