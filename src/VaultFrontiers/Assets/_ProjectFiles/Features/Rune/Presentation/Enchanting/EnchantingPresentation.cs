/*
 * Groups the view parts of the rune enchanting panel as nested classes, each bound to one
 * UiElement: a rune picker, item-category tabs, an item list, an item details pane, sort buttons,
 * a rune details pane and a 3D preview of the item. The list-style parts rebuild their rows from
 * prefab instances, select the first row automatically and raise OnSelectionChanged, and the
 * wiring between parts is left to their owner. Sorting drives Items through Sort, which stores a
 * key and rebuilds the list from the group and inventory kept by the last Items.Update. Items and
 * Information both find an item's rune through the same RuneEffectsDatabaseSO lookup by RuneId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.Helpers;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Rune.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    class EnchantingPresentation
    {
        /// <summary>
        /// Stat ID whose modifiers GetDamage sums; it is compared against the StatID of each
        /// StatModifiers entry of an equippable item.
        /// </summary>
        private static readonly UintID _attackStatId = new UintID(196634);

        /// <summary>
        /// Grid of every rune from every aett, built once and afterwards only re-checked for
        /// availability. Subscribers to OnSelectionChanged must be attached before the first
        /// Activate to hear the initial auto-selection, and Deactivate drops them, so they need
        /// re-adding before the next Activate.
        /// </summary>
        public class Runes
        {
            private readonly UiElement _container;
            private readonly RunesAettsDatabaseSO _aettsDatabase;
            private RuneEnchantingUiRune _selected;
            /// <summary>
            /// Guards CreateRunes so the grid is built only on the first Activate; later
            /// activations keep the existing buttons and the current selection.
            /// </summary>
            private bool _isRunesInitialized;

            /// <summary>
            /// Called for each rune button on every availability update; it must be assigned before
            /// Activate, because UpdateRunesAvailability invokes it without a null check.
            /// </summary>
            internal BoolDelegate<RuneSchemeSO> OnHasRune;

            public event Action<RuneEnchantingUiRune> OnSelectionChanged;
            public RuneEnchantingUiRune Selected => _selected;

            public Runes(UiElement p_container, RunesAettsDatabaseSO p_aettsDatabase)
            {
                _container = p_container;
                _aettsDatabase = p_aettsDatabase;
            }

            public void Activate()
            {
                CreateRunes();
                UpdateRunesAvailability();
            }

            public void Deactivate()
            {
                // Only the event subscribers are cleared; the buttons, their click listeners and
                // the current selection survive until the next Activate.
                OnSelectionChanged = null;
            }

            private void CreateRunes()
            {
                if (_isRunesInitialized) return;
                // Drops any runtime rows already in the container before the one-time build, so
                // the grid holds one button per rune.
                _container.DestroyAllRuntimeElements();
                // Buttons are created in database order, aett by aett, each frame tinted with its
                // aett's colour; e.g. two aetts of eight runes give sixteen buttons, the first
                // being the first rune of the first aett.
                foreach (RunesAettSchemeSO aett in _aettsDatabase.Elements)
                {
                    foreach (RuneSchemeSO rune in aett.Runes)
                    {
                        RectTransform child = _container.AddRuntimeElement();
                        RuneEnchantingUiRune runeUi = child.GetComponent<RuneEnchantingUiRune>();
                        runeUi.Rune = rune;
                        runeUi.Icon.sprite = rune.Data.Icon;
                        runeUi.Frame.color = aett.Color;
                        // The lambda captures this iteration's runeUi, so each button selects its
                        // own rune.
                        runeUi.Button.onClick.AddListener(() => ClickedRuneHandler(runeUi));
                    }
                }
                _isRunesInitialized = true;
                // Selects the first button, which raises OnSelectionChanged during Activate; with
                // an empty database nothing is selected and Selected stays null.
                if (_container.RuntimeElements.Count > 0) ClickedRuneHandler(_container.RuntimeElements[0].GetComponent<RuneEnchantingUiRune>());
            }

            internal void UpdateRunesAvailability()
            {
                foreach (RectTransform child in _container.RuntimeElements)
                {
                    RuneEnchantingUiRune runeUi = child.GetComponent<RuneEnchantingUiRune>();
                    // Shows the lock overlay when OnHasRune returns false and hides it otherwise,
                    // so a rune gained since the last check is shown unlocked.
                    if (!OnHasRune(runeUi.Rune)) runeUi.Lock.SetActive(true);
                    else runeUi.Lock.SetActive(false);
                }
            }

            private void ClickedRuneHandler(RuneEnchantingUiRune p_runeUi)
            {
                // Clicking the already selected rune returns early, so the event never fires twice
                // for the same selection.
                if (_selected == p_runeUi) return;
                // Null-conditional because there is no previous selection on the first call.
                _selected?.Selection.SetActive(false);
                _selected = p_runeUi;
                _selected.Selection.SetActive(true);
                OnSelectionChanged?.Invoke(_selected);
            }
        }

        /// <summary>
        /// Row of tab buttons, one per category group passed to Update, with single selection
        /// handled the same way as in Runes.
        /// </summary>
        public class Tabs
        {
            private readonly UiElement _container;
            private RuneEnchantingUiTab _selected;

            public event Action<RuneEnchantingUiTab> OnSelectionChanged;

            public Tabs(UiElement p_container)
            {
                _container = p_container;
            }

            public void Update(ItemCategoriesGroupSO[] p_categoriesGroup)
            {
                // Unlike the runes grid, tabs are rebuilt on every Update. The old _selected is
                // kept, but the first new tab is a different component, so the auto-selection
                // below still passes the equality check and fires OnSelectionChanged.
                _container.DestroyAllRuntimeElements();
                foreach (ItemCategoriesGroupSO group in p_categoriesGroup)
                {
                    RectTransform child = _container.AddRuntimeElement();
                    RuneEnchantingUiTab tabUi = child.GetComponent<RuneEnchantingUiTab>();
                    tabUi.Group = group;
                    tabUi.Icon.sprite = group.Icon;
                    tabUi.Button.onClick.AddListener(() => ClickedTabHandler(tabUi));
                }
                // An empty array leaves no tabs and raises no event.
                if (_container.RuntimeElements.Count > 0) ClickedTabHandler(_container.RuntimeElements[0].GetComponent<RuneEnchantingUiTab>());
            }

            private void ClickedTabHandler(RuneEnchantingUiTab p_tabUi)
            {
                if (_selected == p_tabUi) return;
                _selected?.Selection.SetActive(false);
                _selected = p_tabUi;
                _selected.Selection.SetActive(true);
                OnSelectionChanged?.Invoke(_selected);
            }
        }

        /// <summary>
        /// List of inventory items in the current category group, one row per matching stack, with
        /// an enchant marker on rows whose item carries a rune upgrade.
        /// </summary>
        public class Items
        {
            private readonly RuneEffectsDatabaseSO _runesEffectsDatabase;
            private readonly UiElement _container;
            private readonly GameObject _enchantPrefab;
            private RuneEnchantingUiItem _selected;
            private ItemCategoriesGroupSO _group;
            private IInventoryObjectManager _playerInventory;
            /// <summary>
            /// Null until a sort button is used, meaning rows keep the inventory's enumeration
            /// order; once set it persists across later Update calls, tab changes included.
            /// </summary>
            private Func<Item, IComparable> _sortKey;

            public event Action<RuneEnchantingUiItem> OnSelectionChanged;
            public RuneEnchantingUiItem Selected => _selected;

            public Items(UiElement p_container, RuneEffectsDatabaseSO p_runesEffectsDatabase, GameObject p_enchantPrefab)
            {
                _runesEffectsDatabase = p_runesEffectsDatabase;
                _container = p_container;
                _enchantPrefab = p_enchantPrefab;
            }

            /// <summary>
            /// Stores the group and inventory so Sort can rebuild with the same inputs, then
            /// recreates every row and auto-selects the first, which raises OnSelectionChanged.
            /// </summary>
            public void Update(ItemCategoriesGroupSO p_group, IInventoryObjectManager p_playerInventory)
            {
                _group = p_group;
                _playerInventory = p_playerInventory;
                _container.DestroyAllRuntimeElements();
                foreach (Item item in GetItems(p_group, p_playerInventory))
                {
                    RectTransform child = _container.AddRuntimeElement();
                    RuneEnchantingUiItem itemUi = child.GetComponent<RuneEnchantingUiItem>();
                    itemUi.Item = item;
                    itemUi.Icon.sprite = item.Icon;
                    itemUi.Name.text = item.Name;
                    itemUi.Type.text = item.ItemCategory.LocalizedName;
                    // Items that are not durable show 0 here, through GetDurability.
                    itemUi.Durability.text = $"{GetDurability(item)}";
                    itemUi.Weight.text = $"{item.Weight}";
                    itemUi.Value.text = $"{item.GetValue()}";
                    itemUi.Button.onClick.AddListener(() => ClickedItemsHandler(itemUi));
                    CreateItemEnchants(itemUi);
                }
                if (_container.RuntimeElements.Count > 0) ClickedItemsHandler(_container.RuntimeElements[0].GetComponent<RuneEnchantingUiItem>());
            }

            /// <summary>
            /// Re-reads the rune upgrade of the selected row only and adds its marker, without
            /// rebuilding the list or changing the selection.
            /// </summary>
            internal void UpdateSelectedItemEnchants() => CreateItemEnchants(_selected);

            /// <summary>
            /// Needs an earlier Update, because the rebuild reuses the stored group and inventory;
            /// it also moves the selection to the first row of the newly sorted list.
            /// </summary>
            internal void Sort(Func<Item, IComparable> p_sortKey)
            {
                _sortKey = p_sortKey;
                Update(_group, _playerInventory);
            }

            /// <summary>
            /// Shared by the row text, the details pane and the durability sort; any item that is
            /// not IDurableItem counts as 0, so such items sort before durable ones.
            /// </summary>
            internal static float GetDurability(Item p_item) => p_item is IDurableItem durableItem ? durableItem.Durability : 0;

            private void ClickedItemsHandler(RuneEnchantingUiItem p_itemUi)
            {
                if (_selected == p_itemUi) return;
                _selected?.Selection.SetActive(false);
                _selected = p_itemUi;
                _selected.Selection.SetActive(true);
                OnSelectionChanged?.Invoke(p_itemUi);
            }

            private List<Item> GetItems(ItemCategoriesGroupSO p_group, IInventoryObjectManager p_playerInventory)
            {
                List<Item> items = new List<Item>();
                // Walks every stack in the two-level lookup, so an item held in two stacks yields
                // two rows.
                foreach (var stacksPair in p_playerInventory.ItemStacksLookup)
                {
                    foreach (ItemStack stack in stacksPair.Value.Values)
                    {
                        ItemCategorySO itemCategory = stack.Item.ItemCategory;
                        if (p_group.CheckCategory(itemCategory)) items.Add(stack.Item);
                    }
                }
                // OrderBy is ascending and stable, so ties keep inventory order; for the enchant
                // key false sorts before true, putting unenchanted items first. Example: weights
                // 3, 1, 2 become rows 1, 2, 3.
                return _sortKey == null ? items : items.OrderBy(_sortKey).ToList();
            }
            
            /// <summary>
            /// Does nothing for items that are not upgradeable or carry no RuneItemUpgrade;
            /// otherwise flags the row and adds one marker for the rune found by the upgrade's
            /// RuneId.
            /// </summary>
            private void CreateItemEnchants(RuneEnchantingUiItem p_itemUi)
            {
                IUpgradeableItem upgradeableItem = p_itemUi.Item as IUpgradeableItem;
                if (upgradeableItem == null) return;
                RuneItemUpgrade itemUpgrade = upgradeableItem.UpgradesController.GetUpgrade<RuneItemUpgrade>();
                if (itemUpgrade == null) return;
                RuneEffectsGroupSO group = _runesEffectsDatabase.GetElementByRuneId(itemUpgrade.RuneId);
                p_itemUi.IsEnchanted = true;
                p_itemUi.AddEnchant(_enchantPrefab, group.RuneScheme);
            }
        }

        /// <summary>
        /// Details pane for one item: its texts, summed damage, durability and the rune enchant
        /// applied to it.
        /// </summary>
        public class Information
        {
            private readonly RuneEffectsDatabaseSO _runesEffectsDatabase;
            private readonly UiElement _container;
            private readonly Image _icon;
            private readonly TextMeshProUGUI _name;
            private readonly TextMeshProUGUI _description;
            private readonly TextMeshProUGUI _damage;
            private readonly TextMeshProUGUI _durability;
            private readonly TextMeshProUGUI _weight;
            private readonly TextMeshProUGUI _value;
            private readonly GameObject _noEnchants;
            private readonly GameObject _enchants;
            private readonly Image _enchantsIcon;
            private readonly TextMeshProUGUI _enchantsLabel;

            private Item _item;

            public Information(UiElement p_container, RuneEffectsDatabaseSO p_runesEffectsDatabase)
            {
                _container = p_container;
                _runesEffectsDatabase = p_runesEffectsDatabase;
                // Child references are looked up by these names, so they must match the names set
                // up on the container.
                _icon = _container.GetReference<Image>("Icon");
                _name = _container.GetReference<TextMeshProUGUI>("Name");
                _description = _container.GetReference<TextMeshProUGUI>("Description");
                _damage = _container.GetReference<TextMeshProUGUI>("Damage");
                _durability = _container.GetReference<TextMeshProUGUI>("Durability");
                _weight = _container.GetReference<TextMeshProUGUI>("Weight");
                _value = _container.GetReference<TextMeshProUGUI>("Value");
                _noEnchants = _container.GetReference<TextMeshProUGUI>("No_Enchants").gameObject;
                _enchants = _container.GetReference<HorizontalLayoutGroup>("Enchants").gameObject;
                _enchantsIcon = _container.GetReference<Image>("Enchants_Icon");
                _enchantsLabel = _container.GetReference<TextMeshProUGUI>("Enchants_Label");
            }

            /// <summary>
            /// p_item must not be null, since every field is read from it directly.
            /// </summary>
            public void Update(Item p_item)
            {
                _item = p_item;
                _icon.sprite = _item.Icon;
                _name.text = _item.Name;
                _description.text = _item.Description;
                _damage.text = $"{GetDamage()}";
                _durability.text = $"{GetDurability()}";
                _weight.text = $"{_item.Weight}";
                _value.text = $"{_item.GetValue()}";
                SetEnchants();
            }

            
            /// <summary>
            /// Redraws the last item given to Update, re-reading its values and its rune upgrade;
            /// Update has to have run once before.
            /// </summary>
            internal void Refresh() => Update(_item);
            
            /// <summary>
            /// Shows the No_Enchants object unless the item is upgradeable and has a
            /// RuneItemUpgrade; then the rune icon and the group's tool effect description are
            /// shown, a null description written as empty.
            /// </summary>
            private void SetEnchants()
            {
                IUpgradeableItem upgradeableItem = _item as IUpgradeableItem;
                if (upgradeableItem == null)
                {
                    ShowEnchants(false);
                    return;
                }
                RuneItemUpgrade itemUpgrade = upgradeableItem.UpgradesController.GetUpgrade<RuneItemUpgrade>();
                if (itemUpgrade == null)
                {
                    ShowEnchants(false);
                    return;
                }
                RuneEffectsGroupSO effectGroup = _runesEffectsDatabase.GetElementByRuneId(itemUpgrade.RuneId);
                RuneEffectSO effect = effectGroup.ToolEffect;
                _enchantsIcon.sprite = effectGroup.RuneScheme.Data.Icon;
                _enchantsLabel.text = effect.Description ?? "";
                ShowEnchants(true);
            }

            private void ShowEnchants(bool p_flag)
            {
                _noEnchants.SetActive(!p_flag);
                _enchants.SetActive(p_flag);
            }

            /// <summary>
            /// Adds up the modifier values of the first StatModifiers entry whose StatID matches
            /// _attackStatId; later matching entries are skipped by the break. Example: modifiers 5
            /// and 3 on that entry show 8. Items that are not equippable or lack the stat show 0.
            /// </summary>
            private float GetDamage()
            {
                float damage = 0;
                IEquippableItem equippable = _item as IEquippableItem;
                if (equippable == null) return damage;
                foreach (var modifiersReference in equippable.StatModifiers)
                {
                    if (modifiersReference.StatID != _attackStatId) continue;
                    foreach (var modifier in modifiersReference.Modifiers) damage += modifier.Value;
                    break;
                }
                return damage;
            }

            private float GetDurability() => Items.GetDurability(_item);
        }

        /// <summary>
        /// Six column-header buttons that each re-sort the Items list by one key.
        /// </summary>
        public class Sorting
        {
            private readonly UiElement _container;
            private readonly Button _buttonName;
            private readonly Button _buttonEnchant;
            private readonly Button _buttonType;
            private readonly Button _buttonDurability;
            private readonly Button _buttonWeight;
            private readonly Button _buttonValue;

            public Sorting(UiElement p_container)
            {
                _container = p_container;
                _buttonName = _container.GetReference<Button>("Btn_Name");
                _buttonEnchant = _container.GetReference<Button>("Btn_Enchant");
                _buttonType = _container.GetReference<Button>("Btn_Type");
                _buttonDurability = _container.GetReference<Button>("Btn_Durability");
                _buttonWeight = _container.GetReference<Button>("Btn_Weight");
                _buttonValue = _container.GetReference<Button>("Btn_Value");
            }

            /// <summary>
            /// Each click stores a new sort key and rebuilds the list. Deactivate has to run before
            /// a second Activate, or each button gains a second listener.
            /// </summary>
            public void Activate(Items p_items)
            {
                _buttonName.onClick.AddListener(() => p_items.Sort(x => x.Name));
                // Items that are not upgradeable get false, the same as upgradeable items without
                // a rune upgrade.
                _buttonEnchant.onClick.AddListener(() => p_items.Sort(x => (x as IUpgradeableItem)?.UpgradesController.HasUpgrade<RuneItemUpgrade>() ?? false));
                _buttonType.onClick.AddListener(() => p_items.Sort(x => x.ItemCategory.LocalizedName));
                _buttonDurability.onClick.AddListener(() => p_items.Sort(x => Items.GetDurability(x)));
                _buttonWeight.onClick.AddListener(() => p_items.Sort(x => x.Weight));
                _buttonValue.onClick.AddListener(() => p_items.Sort(x => x.GetValue()));
            }

            public void Deactivate()
            {
                // RemoveAllListeners clears the listeners added from script, which covers those
                // added in Activate.
                _buttonName.onClick.RemoveAllListeners();
                _buttonEnchant.onClick.RemoveAllListeners();
                _buttonType.onClick.RemoveAllListeners();
                _buttonDurability.onClick.RemoveAllListeners();
                _buttonWeight.onClick.RemoveAllListeners();
                _buttonValue.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Details pane for the chosen rune: icon, name and description, with a null description
        /// shown as empty.
        /// </summary>
        public class RuneInformation
        {
            private readonly UiElement _container;
            private readonly Image _icon;
            private readonly TextMeshProUGUI _name;
            private readonly TextMeshProUGUI _description;

            public RuneInformation(UiElement p_container)
            {
                _container = p_container;
                _icon = _container.GetReference<Image>("Icon");
                _name = _container.GetReference<TextMeshProUGUI>("Name");
                _description = _container.GetReference<TextMeshProUGUI>("Description");
            }

            public void Update(RuneSchemeSO p_runeScheme)
            {
                _icon.sprite = p_runeScheme.Data.Icon;
                _name.text = p_runeScheme.Data.Name;
                _description.text = p_runeScheme.Data.Description ?? "";
            }
        }

        /// <summary>
        /// 3D preview that instantiates the item's equippable prefab under the first child of the
        /// panel's camera and moves it onto the UI layer.
        /// </summary>
        public class Render
        {
            private readonly UiElement _element;
            private readonly Transform _renderHolder;
            private GameObject _renderObject;

            internal IntDelegate<UlongID> OnGetItemAmount;

            /// <summary>
            /// Resolved once for the type; NameToLayer gives -1 when no layer of that name exists.
            /// </summary>
            private static readonly int _uiLayer =  LayerMask.NameToLayer("UI");

            public Render(UiElement p_uiElement)
            {
                _element = p_uiElement;
                Camera camera = _element.GetReference<Camera>("Camera");
                // Only the camera's first child is used as the holder; if the camera has no
                // children, _renderHolder stays null.
                if (camera.transform.childCount > 0) _renderHolder = camera.transform.GetChild(0);
            }

            public void Update(Item p_item)
            {
                IEquippableItem equippable = p_item as IEquippableItem;
                // Items that are not equippable give a null prefab, which clears the preview below
                // and leaves it empty.
                GameObject prefab = equippable?.EquippableData.GetPrefab(UnityEngine.Analytics.Gender.Unknown, false);
                CreateRenderObject(prefab);
                if (_renderObject == null) return;
                // Applied after CreateRenderObject zeroed the local pose, placing the model 0.75
                // units along the holder's local z axis.
                _renderObject.transform.localPosition = new Vector3(0f, 0f, 0.75f);
                _renderObject.transform.localRotation = Quaternion.identity;
            }

            private void CreateRenderObject(GameObject p_prefab)
            {
                // Unity defers Destroy to the end of the frame, so the field is cleared right away
                // to keep later calls off the old object.
                if (_renderObject != null) UnityEngine.Object.Destroy(_renderObject);
                _renderObject = null;
                if (p_prefab == null) return;
                _renderObject = UnityEngine.Object.Instantiate(p_prefab, _renderHolder);
                _renderObject.transform.localPosition = Vector3.zero;
                _renderObject.transform.localRotation = Quaternion.identity;
                // Every transform in the instance, inactive children included, is moved to the UI
                // layer before the object is activated.
                ChangeRenderObjectLayer(_uiLayer);
                _renderObject.SetActive(true);
            }
            
            private void ChangeRenderObjectLayer(int p_layer)
            {
                foreach (Transform child in _renderObject.GetComponentsInChildren<Transform>(true)) child.gameObject.layer = p_layer;
            }
        }
    }
}
