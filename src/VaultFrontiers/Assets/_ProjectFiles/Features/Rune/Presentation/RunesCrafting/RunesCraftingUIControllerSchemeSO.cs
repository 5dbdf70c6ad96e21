/*
 * Asset that, when asked for a panel controller, bundles its three serialized Wwise events for the
 * craft, select and exit buttons into a sound collection. It hands that collection, with the base
 * data passed by reference, to a new RunesCraftingUIController.
 */
using AK.Wwise;
using ElleLia.Core.UI.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Rune/Runes Crafting Panel Controller Scheme", fileName = "RunesCrafting_Controller_Scheme")]
    public class RunesCraftingUIControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField] private Event _craftButtonSFX;
        [SerializeField] private Event _selectButtonSFX;
        [SerializeField] private Event _exitButtonSFX;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
        {
            RunesCraftingUIPanelSFXCollection sfxCollection = new(_craftButtonSFX, _selectButtonSFX, _exitButtonSFX);
            return new RunesCraftingUIController(ref p_baseData, sfxCollection);
        }
    }

    /// <summary>
    /// Plain holder that carries the three button sound events from the scheme asset into the
    /// controller; its fields are public and can be reassigned after construction.
    /// </summary>
    public class RunesCraftingUIPanelSFXCollection
    {
        public Event CraftButtonSFX;
        public Event SelectButtonSFX;
        public Event ExitButtonSFX;

        public RunesCraftingUIPanelSFXCollection(Event p_craftButtonSFX, Event p_selectButtonSFX,
            Event p_exitButtonSFX)
        {
            CraftButtonSFX = p_craftButtonSFX;
            SelectButtonSFX = p_selectButtonSFX;
            ExitButtonSFX = p_exitButtonSFX;
        }
    }
}
