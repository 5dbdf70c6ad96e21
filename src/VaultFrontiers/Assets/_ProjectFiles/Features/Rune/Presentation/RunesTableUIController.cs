/*
 * Runs the rune table panel. When the player starts an interaction with a rune table object, the
 * panel opens. Confirming a selection moves one copy of the chosen rune from the player's
 * inventory onto that table. The constructor and OnStart resolve dependencies and build the
 * buttons and the Aetts controller, so they must run before activation. Activation wires input and
 * button listeners, hides the HUD and starts the Aetts presentation. Deactivation undoes each of
 * those steps and tells the current table its interaction finished.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using ElleLia.VF.UI.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    public partial class RunesTableUIController : PanelController
    {
        #region Constructor

        public RunesTableUIController(ref PanelControllerBaseData p_baseData, RunesTableUIPanelSFXCollection p_sfxCollection) : base(ref p_baseData)
        {
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            // Hands the input manager a callback that reports this panel's active state, tying UI
            // input to whether the panel is open.
            _inputSceneManager.EnableUiInput += () => IsActive;
            _audioManager = SceneContainer.GetElement<ISceneAudioManager>(true);
            _sfxCollection = p_sfxCollection;
            // The main camera is captured once here, and every sound effect below is posted on its
            // game object.
            _currentCamera = Camera.main;
        }

        #endregion

        #region Functionality

        #region OnStart / OnDispose

        public override void OnStart()
        {
            var runeEffectDatabase = SceneContainer.Project.Databases.GetElement<RuneEffectsDatabaseSO>(true);
            
            _runesManager = SceneContainer.GetElement<IRunesSceneManager>(true);
            _hudController = SceneContainer.GetElement<IUiSceneManager>(true).GetPanel<HUDPanelController>();
            _playerInventory = SceneContainer.Project.Player.GetElement<IInventoryObjectManager>(true);
            _playerInteraction = SceneContainer.Project.Player.GetElement<IInteractionPlayerManager>(true);

            _playerInteraction.OnStartInteraction += InteractionStartedHandler;
            
            // The exit and confirm controls are all looked up by name in the third panel element.
            _exitButton = PanelReferences.PanelElements[2].GetReference<Button>("Btn_Exit");
            _confirmButton = PanelReferences.PanelElements[2].GetReference<Button>("Btn_Confirm");
            _confirmButtonGroup = PanelReferences.PanelElements[2].GetReference<CanvasGroup>("Btn_Confirm_Group");
            
            // The inventory count is passed as a delegate, so the Aetts presentation reads live
            // amounts rather than a snapshot.
            _aettsController = new RunesTablePresentation.Aetts(PanelReferences, CountRuneInInventory, runeEffectDatabase, _currentCamera, _sfxCollection, _audioManager);
            _aettsController.Initialize();
        }

        public override void OnDispose()
        {
            _playerInteraction.OnStartInteraction -= InteractionStartedHandler;
            _aettsController.Dispose();
        }

        #endregion
        
        #region Activation / Deactivation
        
        public override void PreActivationLogic()
        {
            base.PreActivationLogic();
            
            // The cursor is made available before activation runs, and it is withdrawn again in
            // PreDeactivationLogic.
            SetCursorAvailability(true);
        }

        public override void ActivationLogic()
        {
            base.ActivationLogic();
            
            SubscribeInputCommands();

            _exitButton.onClick.AddListener(ClickedExitButtonHandler);
            _confirmButton.onClick.AddListener(ClickedConfirmButtonHandler);
            
            _hudController?.ShowHidePanel(false, false);
            // Passing the availability check, the confirm group, the handler and the button lets
            // the Aetts presentation enable or trigger confirmation on its own.
            _aettsController.Activate(_runesManager, HasRuneInInventory, _confirmButtonGroup, ClickedConfirmButtonHandler, _confirmButton);
            
            // This runs after Activate, so the confirm group ends up invisible whatever Activate
            // set.
            _confirmButtonGroup.alpha = 0;
        }

        void SubscribeInputCommands()
        {
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed += InputEscapeHandler;
        }

        public override void PreDeactivationLogic()
        {
            base.PreDeactivationLogic();
            
            SetCursorAvailability(false);
        }

        public override void DeactivationLogic()
        {
            base.DeactivationLogic();
            
            UnsubscribeInputCommands();
            
            _exitButton.onClick.RemoveListener(ClickedExitButtonHandler);
            _confirmButton.onClick.RemoveListener(ClickedConfirmButtonHandler);
            
            _hudController?.ShowHidePanel(true, false);
            _aettsController.Deactivate();
            // The null check covers a deactivation before any rune table interaction has stored a
            // manager. The field is never cleared, so it refers to the last table used.
            _runesTableManager?.FinishInteraction();
        }

        void UnsubscribeInputCommands()
        {
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed -= InputEscapeHandler;
        }

        #endregion
        
        #region PlayerInteraction
        
        private void InteractionStartedHandler(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // Interactions with any other kind of object are ignored and leave the panel closed.
            if (p_interactable is not IRunesTableObjectManager runesTableManager)
                return;

            _runesTableManager = runesTableManager;
            ShowHidePanel(true);
        }
        
        #endregion
        
        #region Main UI related stuff

        private void ClickedExitButtonHandler()
        {
            _audioManager.Post(_sfxCollection.ExitButtonSFX, _currentCamera.gameObject);
            ShowHidePanel(false);
        }

        private void ClickedConfirmButtonHandler()
        {
            var aett = _aettsController.ActiveAett;
            var selectedRune = aett.SelectedRune;

            // With no rune selected in the active aett, confirming does nothing and plays no
            // sound.
            if (selectedRune == null)
                return;

            RuneSchemeSO scheme = selectedRune.Scheme;
            
            // A table that already holds this scheme is left unchanged, so each scheme is added to
            // a given table at most once.
            if (_runesTableManager.HasRune(scheme))
                return;
            
            _audioManager.Post(_sfxCollection.ConfirmButtonSFX, _currentCamera.gameObject);
            
            // Remove rune from player's inventory
            _playerInventory.Remove(new UlongID(scheme.ElementID.Value, 0), amount: 1);
            // The inventory item is removed before the table receives the scheme.
            _runesTableManager.AddRune(scheme);
            
            // Refreshes the active aett so its display reflects the reduced inventory and the
            // table's new rune.
            aett.UpdateElements(true);
        }
        
        void InputEscapeHandler()
        {
            ShowHidePanel(false);
        }

        #endregion
        
        #region Helper Methods
        
        /// <summary>
        /// A rune counts as available only when at least one copy is in the inventory.
        /// </summary>
        bool HasRuneInInventory(RuneSchemeSO p_scheme) => _playerInventory.HasItem(p_scheme, amount: 1);
        int CountRuneInInventory(RuneSchemeSO p_scheme) => _playerInventory.GetItemAmount(p_scheme);
        
        #endregion

        #endregion
    }
}
