using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Rune.Logic;
using ElleLia.VF.UI.Presentation;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    public partial class RunesTableUIController
    {
        #region Fields

        private readonly IInputSceneManager _inputSceneManager;
        private readonly ISceneAudioManager _audioManager;
        private readonly RunesTableUIPanelSFXCollection _sfxCollection;
        private readonly Camera _currentCamera;

        private IRunesSceneManager _runesManager;
        private HUDPanelController _hudController;
        private IInventoryObjectManager _playerInventory;
        private IInteractionPlayerManager _playerInteraction;
        /// <summary>
        /// Set only when an interaction with a runes table starts, so it stays null until then;
        /// later interactions with other tables replace it.
        /// </summary>
        private IRunesTableObjectManager _runesTableManager;

        private Button _exitButton;
        private Button _confirmButton;
        /// <summary>
        /// Its alpha is set to 0 on every activation, after the aetts are activated.
        /// </summary>
        private CanvasGroup _confirmButtonGroup;

        private RunesTablePresentation.Aetts _aettsController;

        #endregion
    }
}
