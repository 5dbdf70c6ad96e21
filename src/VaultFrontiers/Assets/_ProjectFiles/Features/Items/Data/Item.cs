/*
 * Defines the item model. ItemData holds per-scheme icon, localized texts, category, weight and
 * base value, and each Item reads them through Data while carrying its own ID and Guid. An item's
 * value is the base value multiplied by each OnGetValueModifiers handler, and saving and loading
 * are handed to subclasses. ItemStack pairs an item with an amount, and ItemUpgradesController
 * keeps the distinct upgrade instances that upgradeable items expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using UnityEngine;
using UnityEngine.Localization;

// Items package
namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// Data shared by every item of a scheme.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        [SerializeField]
        private Sprite _icon;

        [SerializeField]
        private LocalizedString _name = new LocalizedString();

        [SerializeField]
        private LocalizedString _description = new LocalizedString();

        [SerializeField]
        private ItemCategorySO _category;

        [SerializeField]
        private float _weight;

        [SerializeField]
        private float _value;

        public Sprite Icon => _icon;
        /// <summary>
        /// Name and Description resolve their localized strings on each read.
        /// </summary>
        public string Name => _name.GetLocalizedString();
        public string Description => _description.GetLocalizedString();
        /// <summary>
        /// Exposes the unresolved LocalizedString itself, next to the resolved Name.
        /// </summary>
        public LocalizedString LocalizedName => _name;
        public ItemCategorySO Category => _category;
        public float Weight => _weight;
        public float Value => _value;
    }

    /// <summary>
    /// A single item instance, identified by its scheme and instance (ID) and its guid.
    /// </summary>
    public abstract class Item
    {
        public UlongID ID { get; }
        public Guid Guid { get; }
        public ItemData Data { get; }

        public Sprite Icon => Data.Icon;
        public string Name => Data.Name;
        public string Description => Data.Description;
        public ItemCategorySO ItemCategory => Data.Category;
        public float Weight => Data.Weight;

        /// <summary>
        /// Asked for the multipliers of the item's value.
        /// </summary>
        public event Func<Item, float> OnGetValueModifiers;

        protected Item(UlongID p_id, Guid p_guid, ItemData p_data)
        {
            ID = p_id;
            Guid = p_guid;
            Data = p_data;
        }

        /// <summary>
        /// The data's value times every value modifier.
        /// </summary>
        public float GetValue()
        {
            // GetInvocationList is needed because invoking a multicast Func returns only the last
            // handler's result. Here every handler's factor is multiplied in, so a base of 10 with
            // factors 1.5 and 0.5 gives 7.5. With no handlers the base value is returned, and any
            // factor of 0 makes the value 0.
            float value = Data.Value;
            if (OnGetValueModifiers != null)
                foreach (Func<Item, float> modifier in OnGetValueModifiers.GetInvocationList()) value *= modifier(this);
            return value;
        }

        /// <summary>
        /// Public Save and Load only forward to the abstract hooks each item kind implements.
        /// </summary>
        public void Save(ISaveRegisterController p_register) => OnSave(p_register);
        public void Load(ILoadRegisterController p_register) => OnLoad(p_register);

        protected abstract void OnSave(ISaveRegisterController p_register);
        protected abstract void OnLoad(ILoadRegisterController p_register);
    }

    public class ItemStack
    {
        public Item Item { get; }
        /// <summary>
        /// The setter is internal, so only code in the same assembly can change a stack's count.
        /// </summary>
        public int Amount { get; internal set; }

        public ItemStack(Item p_item, int p_amount)
        {
            Item = p_item;
            Amount = p_amount;
        }
    }

    /// <summary>
    /// An upgrade that an item holds; it works on the item's holder.
    /// </summary>
    public abstract class ItemUpgrade
    {
        public abstract void Activate(IObjectContainer p_objectContainer);
        public abstract void Deactivate(IObjectContainer p_objectContainer);
        public abstract void Save(ISaveRegisterController p_register);
        public abstract void Load(ILoadRegisterController p_register);
    }

    public class ItemUpgradesController
    {
        private readonly List<ItemUpgrade> _upgrades = new();

        public IReadOnlyList<ItemUpgrade> Upgrades => _upgrades;

        /// <summary>
        /// Returns the first upgrade of type T in insertion order, or null when there is none;
        /// HasUpgrade is just that null check.
        /// </summary>
        public T GetUpgrade<T>() where T : ItemUpgrade => _upgrades.OfType<T>().FirstOrDefault();
        public bool HasUpgrade<T>() where T : ItemUpgrade => GetUpgrade<T>() != null;

        public bool AddUpgrade(ItemUpgrade p_upgrade)
        {
            // Rejects null and an instance already in the list, returning false. Two different
            // instances of the same upgrade type are both kept, and GetUpgrade then returns the
            // one added first.
            if (p_upgrade == null || _upgrades.Contains(p_upgrade)) return false;
            _upgrades.Add(p_upgrade);
            return true;
        }
    }

    public interface IUpgradeableItem
    {
        ItemUpgradesController UpgradesController { get; }
    }

    public interface IDurableItem
    {
        float Durability { get; }
    }
}
