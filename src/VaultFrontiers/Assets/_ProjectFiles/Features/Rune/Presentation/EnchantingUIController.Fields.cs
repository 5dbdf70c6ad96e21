/*
 * Holds the enchanting screen controller's state: readonly services and databases that only a
 * constructor can set, references that stay assignable after construction, such as the HUD, the
 * player's inventory and the current enchanting stage, the subpanels the screen is built from, and
 * its enchant and exit buttons.
 */
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.UI.Presentation;
using UnityEngine;
using UnityEngine.UI;

// Rune package
namespace ElleLia.VF.Rune.Presentation
{
    public partial class EnchantingUIController
    {
        // local fields: -----------------------------------------------------------------------------------------------
        private readonly GameObject _enchantPrefab;
        private readonly ItemsSceneConfigSO _itemsSceneConfig;
        private readonly RuneEffectsDatabaseSO _runesEffectsDatabase;
        private readonly RunesAettsDatabaseSO _aettsDatabase;
        private readonly IInputSceneManager _inputSceneManager;

        /// <summary>
        /// Unlike the readonly fields above, these are not set at construction and stay null until
        /// code elsewhere in the class assigns them.
        /// </summary>
        private HUDPanelController _hudController;
        private IInventoryObjectManager _playerInventory;
        private IWorkStationUserObjectManager _workStationUserManager;
        private EnchantingStageManager _enchantingManager;

        // subpanels: --------------------------------------------------------------------------------------------------
        private EnchantingPresentation.Tabs _tabs;
        private EnchantingPresentation.Sorting _sorting;
        private EnchantingPresentation.Items _items;
        private EnchantingPresentation.Information _information;
        private EnchantingPresentation.Render _render;
        private EnchantingPresentation.Runes _runes;
        private EnchantingPresentation.RuneInformation _runeInformation;

        private Button _buttonEnchant;
        private Button _buttonExit;
    }
}
