/*
 * Holds the rune-crafting screen controller's state: an alpha constant, readonly input, audio,
 * sound-effect and camera references that only a constructor can set, managers assigned after
 * construction for runes, the station user, the inventory and the crafting stage, the aetts
 * subpanel and tooltip, and the craft and exit buttons with the craft button's canvas group.
 */
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Rune.Logic;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.UI.Presentation;
using UnityEngine;
using UnityEngine.UI;

// Rune package
namespace ElleLia.VF.Rune.Presentation
{
    public partial class RunesCraftingUIController
    {
        // constants: --------------------------------------------------------------------------------------------------
        private const float DISABLED_ALPHA = 0.4f;

        // local fields: -----------------------------------------------------------------------------------------------
        private readonly IInputSceneManager _inputSceneManager;
        private readonly ISceneAudioManager _audioManager;
        private readonly RunesCraftingUIPanelSFXCollection _sfxCollection;
        private readonly Camera _currentCamera;

        /// <summary>
        /// These stay null until code elsewhere in the class assigns them.
        /// </summary>
        private HUDPanelController _hudController;
        private IRunesSceneManager _runesManager;
        private IWorkStationUserPlayerManager _workStationUserManager;
        private IInventoryObjectManager _inventoryManager;
        private RunesCraftingStageManager _runesCraftingManager;

        // subpanels: --------------------------------------------------------------------------------------------------
        private RunesCraftingPresentation.Aetts _aettsController;
        private RunesCraftingUiTooltip _tooltipController;

        private Button _craftButton;
        private Button _exitButton;
        private CanvasGroup _craftButtonGroup;
    }
}
