using System;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using UnityEngine;
using UnityEngine.Localization;

// Items package
namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// Scheme of an item kind: its data and how its instances are created.
    /// </summary>
    public abstract class ItemSchemeSO : DatabaseElementSO
    {
        public override string ElementName => name;

        public abstract ItemData Data { get; }

        protected abstract Item CreateItem(UlongID p_id, Guid p_guid);

        /// <summary>
        /// A new item with ID (element ID, instance); the guid is parsed from the string, or made new when asked.
        /// </summary>
        public Item CreateEntityInstance(ISceneContainer p_scene, uint p_instance, string p_guid, bool p_newGuid)
        {
            Guid guid = p_newGuid || string.IsNullOrEmpty(p_guid) ? Guid.NewGuid() : Guid.Parse(p_guid);
            return CreateItem(new UlongID(ElementID.Value, p_instance), guid);
        }
    }

    public class ItemCategorySO : ScriptableObject
    {
        [SerializeField]
        private LocalizedString _name = new LocalizedString();

        public string LocalizedName => _name.GetLocalizedString();
    }

    public class ItemCategoriesGroupSO : ScriptableObject
    {
        [SerializeField]
        private Sprite _icon;

        [SerializeField]
        private ItemCategorySO[] _categories;

        public Sprite Icon => _icon;

        public bool CheckCategory(ItemCategorySO p_category) => _categories.Contains(p_category);
    }

    public class ItemsSceneConfigSO : ScriptableObject
    {
        [SerializeField]
        private ItemCategoriesGroupSO[] _categoriesGroups;

        public ItemCategoriesGroupSO[] CategoriesGroups => _categoriesGroups;
    }

    public class ItemsDatabaseSO : DatabaseSO<ItemSchemeSO>
    {
        [field: SerializeField]
        public override ItemSchemeSO[] Elements { get; set; }
    }

    /// <summary>
    /// An amount of items of one scheme.
    /// </summary>
    [Serializable]
    public class ItemReference
    {
        [SerializeField]
        private ItemSchemeSO _itemScheme;

        [SerializeField]
        private int _amount = 1;

        public ItemSchemeSO ItemScheme => _itemScheme;

        public int GetAmount() => _amount;
    }

    [Serializable]
    public class InspectorItem
    {
        [SerializeField]
        private ItemReference _itemReference;

        public ItemReference ItemReference => _itemReference;
    }

    [Serializable]
    public class UsableData : ItemData
    {
    }

    /// <summary>
    /// An item the user can use; using it consumes it from the user's inventory.
    /// </summary>
    public abstract class UsableItem : Item
    {
        public abstract UsableData UsableData { get; }

        /// <summary>
        /// A bounded item can't be used.
        /// </summary>
        public bool Bounded { get; protected set; }

        protected UsableItem(UlongID p_id, Guid p_guid, UsableData p_data) : base(p_id, p_guid, p_data)
        {
        }

        public virtual bool Use(IObjectContainer p_user, bool p_ignoreChecking = false)
        {
            if (Bounded && !p_ignoreChecking) return false;

            var inventory = p_user.GetElement<Inventory.Logic.IInventoryObjectManager>(false);
            return inventory != null && inventory.Remove(this, 1);
        }
    }

    /// <summary>
    /// A plain stackable item: a crafting material. It has no state of its own to save.
    /// </summary>
    public class ResourceItem : Item
    {
        public ResourceItem(UlongID p_id, Guid p_guid, ItemData p_data) : base(p_id, p_guid, p_data)
        {
        }

        protected override void OnSave(ISaveRegisterController p_register)
        {
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
        }
    }

    public class ResourceSchemeSO : ItemSchemeSO
    {
        [SerializeField]
        private ItemData _data = new ItemData();

        public override ItemData Data => _data;

        protected override Item CreateItem(UlongID p_id, Guid p_guid) => new ResourceItem(p_id, p_guid, _data);
    }
}
