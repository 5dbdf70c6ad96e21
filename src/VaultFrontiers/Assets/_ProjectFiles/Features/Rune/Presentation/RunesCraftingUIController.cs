using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Production.Workbench.Logic;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using static ElleLia.VF.Rune.Presentation.RunesCraftingPresentation;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.UI.Presentation;
using UnityEngine;
using UnityEngine.UI;

// Rune package
namespace ElleLia.VF.Rune.Presentation
{
    /// <summary>
    /// Logic gate between runes workstation stage manager and the runes ui panel. Panel is able to present
    /// any number of recies (and scheme and item search databases).
    /// </summary>
    public partial class RunesCraftingUIController : PanelController
    {
        // public interface: -------------------------------------------------------------------------------------------
        /// <summary>
        /// Create the runes crafting user interface panel controller.
        /// </summary>
        public RunesCraftingUIController(ref PanelControllerBaseData p_baseData, RunesCraftingUIPanelSFXCollection p_sfxCollection) : base(ref p_baseData)
        {
            // other dependecies:
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            // UI input is reported enabled exactly while this panel is active. The anonymous
            // lambda has no matching removal.
            _inputSceneManager.EnableUiInput += () => IsActive;
            _audioManager = SceneContainer.GetElement<ISceneAudioManager>(true);
            _sfxCollection = p_sfxCollection;

            // other fields:
            _currentCamera = Camera.main;
        }

        /// <inheritdoc/>
        public override void OnStart()
        {
            // getting references:
            _hudController = SceneContainer.GetElement<IUiSceneManager>(true).GetPanel<HUDPanelController>("");
            _runesManager = SceneContainer.GetElement<IRunesSceneManager>(true);
            SceneContainer.GetElement<IWorkStationsSceneManager>(true);
            _workStationUserManager = SceneContainer.Project.Player.GetElement<IWorkStationUserPlayerManager>(true);
            // Stage changes open this panel, so the subscription stays from OnStart until
            // OnDispose.
            _workStationUserManager.OnStageChanged += StageChangedHandler;
            _inventoryManager = SceneContainer.Project.Player.GetElement<IInventoryObjectManager>(true);

            // subpanels:
            _aettsController = new Aetts(PanelReferences.PanelElements[1], _runesManager);
            // The aetts subpanel asks the runes manager whether each rune is unlocked.
            _aettsController.Initialize(_runesManager.IsRuneUnlocked);

            // tooltip:
            _tooltipController = PanelReferences.PanelElements[2].Transform.GetComponent<RunesCraftingUiTooltip>();

            // buttons:
            _craftButton = PanelReferences.PanelElements[3].GetReference<Button>("Btn_Craft");
            _craftButton.onClick.AddListener(CraftButtonClickedHandler);
            _exitButton = PanelReferences.PanelElements[3].GetReference<Button>("Btn_Exit");
            _exitButton.onClick.AddListener(ExitButtonClickedHandler);
            // The canvas group dims the craft button when materials are short; see
            // RuneSelectedHandler.
            _craftButtonGroup = PanelReferences.PanelElements[3].GetReference<CanvasGroup>("Btn_Craft_Group");
        }

        /// <inheritdoc/>
        public override void OnDispose()
        {
            // unsubscribe logic:
            _workStationUserManager.OnStageChanged -= StageChangedHandler;

            // dispose subpanels:
            _aettsController.Dispose();
        }

        /// <inheritdoc/>
        public override void PreActivationLogic()
        {
            // check logic:
            base.PreActivationLogic();

            // tell the player that mouse must be unlocked:
            PanelController.SetCursorAvailability(true);
        }

        /// <inheritdoc/>
        public override void ActivationLogic()
        {
            // check logic:
            base.ActivationLogic();

            // input:
            SubscribeInputCommands();

            // hide panel:
            _hudController?.ShowHidePanel(false, false);
        }

        /// <summary>
        /// Subscribe player controls.
        /// </summary>
        private void SubscribeInputCommands()
        {
            // check logic:
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed += InputEscapeHandler;
        }

        /// <inheritdoc/>
        public override void PreDeactivationLogic()
        {
            // check logic:
            base.PreDeactivationLogic();

            // tell the player that mouse must be locked:
            PanelController.SetCursorAvailability(false);
        }

        /// <inheritdoc/>
        public override void DeactivationLogic()
        {
            // check logic:
            base.DeactivationLogic();

            // input:
            UnsubscribeInputCommands();

            // hide panel:
            _hudController?.ShowHidePanel(true, false);
        }

        /// <summary>
        /// Unsubscribe player controls.
        /// </summary>
        private void UnsubscribeInputCommands()
        {
            // check logic:
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed -= InputEscapeHandler;
        }

        // custom logic: -----------------------------------------------------------------------------------------------
        /// <summary>
        /// Open the panel to display it.
        /// </summary>
        public void Open()
        {
            // input:
            _aettsController.OnRuneSelected += RuneSelectedHandler;

            // refresh:
            _aettsController.Update();

            // reset tooltip:
            _tooltipController.Close();
            // The craft button stays hidden until a rune that has a scheme at this station is
            // selected.
            _craftButton.gameObject.SetActive(false);

            // display:
            ShowHidePanel(true, false);
        }

        /// <summary>
        /// Close the panel to hide it.
        /// </summary>
        public void Close()
        {
            // break process if setuped:
            if (_runesCraftingManager.IsProcessing)
            {
                // An ongoing craft is broken before the interaction exits, so processing does not
                // continue after the panel closes.
                _runesCraftingManager.BreakProcess();
            }

            // input:
            _aettsController.OnRuneSelected -= RuneSelectedHandler;

            // reset tooltip:
            _tooltipController.Close();
            _craftButton.gameObject.SetActive(false);

            // display:
            ShowHidePanel(false, false);

            // exit logic:
            _runesCraftingManager.ExitInteraction();
            // Close needs a manager assigned by StageChangedHandler. After this line, a second
            // Close before the next stage change would dereference null.
            _runesCraftingManager = null;
        }

        /// <summary>
        /// Run when player clicked craft button.
        /// </summary>
        private void CraftButtonClickedHandler()
        {
            // check logic:
            RunesCraftingUiRune rune = _aettsController.CurrentRune;
            // A rune with no scheme at this station cannot be crafted, so the click is ignored.
            if (rune == null) return;
            WorkStationItemSchemeSO scheme = _runesCraftingManager.GetScheme(rune.Scheme);
            if (scheme == null) return;

            // transaction:
            if (_runesCraftingManager.CreateTransaction(new WorkbenchOrder() { Scheme = scheme }))
            {
                // execute:
                _audioManager.Post(_sfxCollection.CraftButtonSFX, _currentCamera.gameObject);
                // These handlers are subscribed for each craft. ResetAfterCraft removes both, so
                // whichever event fires first ends the craft.
                _runesCraftingManager.OnExited += CraftingExitedHandler;
                _runesCraftingManager.OnBroken += CraftingBrokenHandler;
                _runesCraftingManager.Process();

                // refresh:
                _aettsController.Update();

                // reset ui:
                _craftButton.interactable = false;
                // The panel is made invisible by alpha alone while the production animation plays.
                // It stays active and keeps its input.
                PanelReferences.CanvasGroup.alpha = 0;
                // The alpha is restored when the animation ends; a broken craft restores it
                // directly instead.
                _workStationUserManager.OnActionAnimationEnded += ResetAfterProductionAnimation;
                
                // reset tooltip:
                if(_tooltipController.gameObject.activeSelf)
                {
                    _tooltipController.Close();
                    _craftButton.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Run when player clicked exit button.
        /// </summary>
        private void ExitButtonClickedHandler()
        {
            _audioManager.Post(_sfxCollection.ExitButtonSFX, _currentCamera.gameObject);
            // The exit button plays a sound before closing; escape closes silently.
            Close();
        }

        /// <summary>
        /// Run when input escape is preformed.
        /// </summary>
        private void InputEscapeHandler()
        {
            Close();
        }

        /// <summary>
        /// Run when stage manager got changed.
        /// </summary>
        private void StageChangedHandler(IWorkStationStageManager p_lastStage)
        {
            // check logic:
            if (!(_workStationUserManager.Stage is RunesCraftingStageManager runesLogic)) return;

            // update logic:
            _runesCraftingManager = runesLogic;
            // Unlike the enchanting panel, this one opens at once on the stage change instead of
            // waiting for OnStarted.
            _runesCraftingManager.OnStarted += StageStartedHandler;

            // call open:
            Open();
        }

        /// <summary>
        /// Run when stage manager got startet successfully.
        /// </summary>
        private bool StageStartedHandler(IWorkStationStageManager p_stageManager)
        {
            // unsubscribe logic:
            _runesCraftingManager.OnStarted -= StageStartedHandler;

            // stop invokation:
            return false;
        }

        /// <summary>
        /// Reset processing data after crafting success.
        /// </summary>
        private void CraftingExitedHandler(IWorkStationStageManager p_stationManager)
        {
            // check logic:
            ResetAfterCraft();
        }

        /// <summary>
        /// Reset processing data after crafting failure.
        /// </summary>
        private void CraftingBrokenHandler(IWorkStationStageManager p_stationManager)
        {
            // move further:
            ResetAfterProductionAnimation();
            // A broken craft does not wait for OnActionAnimationEnded. Removing a handler that is
            // already gone has no effect, so both resets can run in any order.
            ResetAfterCraft();
        }

        /// <summary>
        /// Reset after crafting finish induced by success or failure.
        /// </summary>
        private void ResetAfterCraft()
        {
            // unsubscribe:
            _runesCraftingManager.OnExited -= CraftingExitedHandler;
            _runesCraftingManager.OnBroken -= CraftingBrokenHandler;
            // The button is re-enabled without checking materials again. The next rune selection
            // recomputes its state.
            _craftButton.interactable = true;
        }

        /// <summary>
        /// Reset ui after production has ended.
        /// </summary>
        private void ResetAfterProductionAnimation()
        {
            // unsubscribe:
            _workStationUserManager.OnActionAnimationEnded -= ResetAfterProductionAnimation;
            // This undoes the alpha of 0 set when crafting started.
            PanelReferences.CanvasGroup.alpha = 1;
        }

        /// <summary>
        /// Run when a new rune got selected.
        /// </summary>
        private void RuneSelectedHandler(RunesCraftingUiAett p_aett, RunesCraftingUiRune p_rune)
        {
            // check logic:
            WorkStationItemSchemeSO scheme = _runesCraftingManager.GetScheme(p_rune.Scheme);
            // A selection with no scheme is ignored, and the previous tooltip and button state
            // stay as they were.
            if (scheme == null) return;

            // additional logic:
            _audioManager.Post(_sfxCollection.SelectButtonSFX, _currentCamera.gameObject);
            _craftButton.gameObject.SetActive(true);
            _tooltipController.UpdateValues(scheme, GetItemAmount);
            _tooltipController.Open();
            // The button is interactable only when every material is available. The group alpha
            // drops to DISABLED_ALPHA otherwise.
            _craftButton.interactable = CheckMaterialsAvailability(scheme);
            _craftButtonGroup.alpha = _craftButton.interactable ? 1 : DISABLED_ALPHA;
        }

        /// <summary>
        /// Get item amount by scheme.
        /// </summary>
        private int GetItemAmount(ItemSchemeSO p_scheme)
        {
            return _inventoryManager.GetItemAmount(p_scheme);
        }

        /// <summary>
        /// Check if all materials are available in a given panel.
        /// </summary>
        private bool CheckMaterialsAvailability(WorkStationItemSchemeSO p_scheme)
        {
            // startup:
            bool availability = true;

            // prepare availabilities:
            for (int i = 0; i < p_scheme.NeededMaterials.Length; i++)
            {
                // Example: if 3 of a material are needed and the inventory holds 2, the result is
                // false. An empty NeededMaterials array gives true.
                int value = p_scheme.NeededMaterials[i].ItemReference.GetAmount();
                if (GetItemAmount(p_scheme.NeededMaterials[i].ItemReference.ItemScheme) < value)
                {
                    // The first shortfall decides the result, so the remaining materials are not
                    // checked.
                    availability = false;
                    break;
                }
            }

            // return:
            return availability;
        }
    }
}
