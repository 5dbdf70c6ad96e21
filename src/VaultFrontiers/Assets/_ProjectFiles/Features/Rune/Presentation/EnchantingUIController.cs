using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using static ElleLia.VF.Rune.Presentation.EnchantingPresentation;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.UI.Presentation;
using UnityEngine;
using UnityEngine.UI;

// Rune package
namespace ElleLia.VF.Rune.Presentation
{
    /// <summary>
    /// Handles the enchanting table interaction between player character and the table.
    /// </summary>
    public partial class EnchantingUIController : PanelController
    {
        // public interface: -------------------------------------------------------------------------------------------
        public EnchantingUIController(ref PanelControllerBaseData p_baseData, GameObject p_enchantPrefab, ItemsSceneConfigSO p_itemsSceneConfig) : base(ref p_baseData)
        {
            // assign local veriables:
            _enchantPrefab = p_enchantPrefab;
            _itemsSceneConfig = p_itemsSceneConfig;
            // The databases are read in the constructor because the subpanels built in OnStart
            // take them as arguments.
            _runesEffectsDatabase = SceneContainer.Project.Databases.GetElement<RuneEffectsDatabaseSO>(true);
            _aettsDatabase = SceneContainer.Project.Databases.GetElement<RunesAettsDatabaseSO>(true);
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            // UI input is reported enabled exactly while this panel is active. The lambda is
            // anonymous, so no later line can remove it.
            _inputSceneManager.EnableUiInput += () => IsActive;
        }

        /// <inheritdoc/>
        public override void OnStart()
        {
            // getting references:
            _hudController = SceneContainer.GetElement<IUiSceneManager>(true).GetPanel<HUDPanelController>("");
            // The player's inventory backs both the item list of each tab and the rune
            // availability check in HasRune.
            _playerInventory = SceneContainer.Project.Player.GetElement<IInventoryObjectManager>(true);

            // subpanels:
            _tabs = new Tabs(PanelReferences.PanelElements[1]);
            // Panel element indices 1 to 8 must match the child order of the panel prefab; index 0
            // is not used here.
            _sorting = new Sorting(PanelReferences.PanelElements[2]);
            _items = new EnchantingPresentation.Items(PanelReferences.PanelElements[3], _runesEffectsDatabase, _enchantPrefab);
            _information = new Information(PanelReferences.PanelElements[4], _runesEffectsDatabase);
            _render = new Render(PanelReferences.PanelElements[5]);
            _runes = new Runes(PanelReferences.PanelElements[6], _aettsDatabase);
            _runeInformation = new RuneInformation(PanelReferences.PanelElements[7]);

            // Both buttons live under element 8 and are found by name, so the names must match the
            // prefab.
            _buttonEnchant = PanelReferences.PanelElements[8].GetReference<Button>("Btn_Enchant");
            _buttonExit = PanelReferences.PanelElements[8].GetReference<Button>("Btn_Exit");

            _workStationUserManager = SceneContainer.Project.Player.GetElement<IWorkStationUserObjectManager>(true);
            // This subscription lasts from OnStart to OnDispose, so stage changes are heard while
            // the panel is hidden. That is how the panel gets opened.
            _workStationUserManager.OnStageChanged += StageChangedHandler;
        }

        /// <inheritdoc/>
        public override void OnDispose()
        {
            // unsubscribe logic:
            _workStationUserManager.OnStageChanged -= StageChangedHandler;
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

            // subscribe player input:
            SubscribeInputCommands();

            // subscriptions:
            _tabs.OnSelectionChanged += TabSelectionChangedHandler;
            // Each subscription made on activation is removed in DeactivationLogic, so the two
            // lists must stay mirrored.
            _items.OnSelectionChanged += ItemsSelectionChangedHandler;
            _runes.OnSelectionChanged += RunesSelectionChangedHandler;
            _runes.OnHasRune += HasRune;

            // refreshes:
            _runes.Activate();
            // These refreshes run after the subscriptions, so any selection raised while filling
            // the lists reaches the handlers.
            _sorting.Activate(_items);
            _tabs.Update(_itemsSceneConfig.CategoriesGroups);

            // additional actions:
            _buttonEnchant.onClick.AddListener(ClickedEnchantButtonHandler);
            _buttonExit.onClick.AddListener(ClickedExitButtonHandler);

            // hide panel:
            _hudController?.ShowHidePanel(false, false);

            // subscribe logic:
            _enchantingManager.OnEnchanted += EnchantedHandler;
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

            // unsubscribe player input:
            UnsubscribeInputCommands();

            // subscriptions:
            _tabs.OnSelectionChanged -= TabSelectionChangedHandler;
            _items.OnSelectionChanged -= ItemsSelectionChangedHandler;
            _runes.OnSelectionChanged -= RunesSelectionChangedHandler;
            _runes.OnHasRune -= HasRune;

            // refreshes:
            _runes.Deactivate();
            _sorting.Deactivate();

            // additional actions:
            _buttonEnchant.onClick.RemoveListener(ClickedEnchantButtonHandler);
            _buttonExit.onClick.RemoveListener(ClickedExitButtonHandler);

            // hide panel:
            _hudController?.ShowHidePanel(true, false);

            // unsubscribe logic:
            if (_enchantingManager != null)
            {
                // The manager is released and cleared on every deactivation. Reopening therefore
                // needs a fresh stage change to assign it again.
                _enchantingManager.OnEnchanted -= EnchantedHandler;
                _enchantingManager.ExitInteraction();
                _enchantingManager = null;
            }
        }

        /// <summary>
        /// Subscribes input controls.
        /// </summary>
        private void SubscribeInputCommands()
        {
            // check logic:
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed += InputEscapeHandler;
        }

        /// <summary>
        /// Unsubscribes input controls.
        /// </summary>
        private void UnsubscribeInputCommands()
        {
            // check logic:
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed -= InputEscapeHandler;
        }

        /// <summary>
        /// Run when tab was changed.
        /// </summary>
        private void TabSelectionChangedHandler(RuneEnchantingUiTab p_tabUi)
        {
            // The item list is rebuilt from the selected tab's category group and the current
            // inventory contents.
            _items.Update(p_tabUi.Group, _playerInventory);
        }

        /// <summary>
        /// Run when item was changed.
        /// </summary>
        private void ItemsSelectionChangedHandler(RuneEnchantingUiItem p_itemUi)
        {
            // The information subpanel and the render subpanel both follow the selected item.
            _information.Update(p_itemUi.Item);
            _render.Update(p_itemUi.Item);
        }

        /// <summary>
        /// Run when rune was changed.
        /// </summary>
        private void RunesSelectionChangedHandler(RuneEnchantingUiRune p_runeUi)
        {
            _runeInformation.Update(p_runeUi.Rune);
        }

        /// <summary>
        /// Run when rune availability gets asked.
        /// </summary>
        private bool HasRune(RuneSchemeSO p_runeScheme)
        {
            // check logic:
            UlongID itemID = new (p_runeScheme.ElementID.Value, 0);
            // A rune counts as owned when the inventory holds at least 1 item whose ID is the
            // rune's ElementID with a second part of 0.
            return _playerInventory.HasItem(itemID, "", 1);
        }

        /// <summary>
        /// Run when some item got enchanted.
        /// </summary>
        private void EnchantedHandler()
        {
            // update:
            _items.UpdateSelectedItemEnchants();
            // Rune availability is queried again through HasRune after each enchant, and the
            // item's enchant list is redrawn.
            _runes.UpdateRunesAvailability();
            _information.Refresh();
        }

        /// <summary>
        /// Run when player clicks on enchant button.
        /// </summary>
        private void ClickedEnchantButtonHandler()
        {
            // check logic:
            if (_items.Selected == null) return;
            // Both an item and a rune must be selected; otherwise the click does nothing and gives
            // no feedback.
            if (_runes.Selected == null) return;

            // get data:
            UlongID itemID = new (_runes.Selected.Rune.ElementID.Value, 0);
            // This builds the same ID as HasRune, so the two must stay in step. Example: ElementID
            // 42 becomes (42, 0).
            ItemStack stack = _playerInventory.GetStack(itemID, "");
            if(stack == null) return;

            // prepare transaction data:
            Item item = _items.Selected.Item;
            // The `as` cast yields null when the stack holds something other than a RuneItem.
            RuneItem rune = stack.Item as RuneItem;

            // try to transact:
            if (_enchantingManager.CreateTransaction(item, rune)) _enchantingManager.Process();
        }

        /// <summary>
        /// Run when player clicks on exit button.
        /// </summary>
        private void ClickedExitButtonHandler()
        {
            // Hiding the panel triggers DeactivationLogic, which exits the enchanting interaction.
            ShowHidePanel(false, false);
        }

        /// <summary>
        /// Run when stage manager got changed.
        /// </summary>
        private void StageChangedHandler(IWorkStationStageManager p_stageManager)
        {
            // check logic:
            if (!(p_stageManager is EnchantingStageManager enchantingManager)) return;

            // assign:
            _enchantingManager = enchantingManager;
            // The panel waits for the stage to report that it started. The handler then removes
            // itself, so it runs once per stage.
            _enchantingManager.OnStarted += StageStartedHandler;
        }

        /// <summary>
        /// Run when stage manager has been started successfully.
        /// </summary>
        private bool StageStartedHandler(IWorkStationStageManager p_stageManager)
        {
            // unsubscribe logic:
            _enchantingManager.OnStarted -= StageStartedHandler;

            // show panel:
            ShowHidePanel(true, false);

            // stop invokation:
            return false;
        }

        /// <summary>
        /// Run when input escape is preformed.
        /// </summary>
        private void InputEscapeHandler()
        {
            // Escape takes the same path as the exit button.
            ShowHidePanel(false, false);
        }
    }
}
