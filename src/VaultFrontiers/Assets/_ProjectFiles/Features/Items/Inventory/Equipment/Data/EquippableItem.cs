/*
 * Defines equippable items in three parts: designer-set data (prefab, starting durability,
 * per-statistic modifiers), the runtime item that copies durability from that data and carries its
 * own upgrades, and the scheme asset that builds items from its single data instance. OnSave
 * writes durability, the upgrade count, then each upgrade's type name and nested register. OnLoad
 * reads the same keys in the same order and rebuilds each upgrade from its type, so the key layout
 * must change in both methods together.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Save.Data;
using UnityEngine;
using UnityEngine.Analytics;

// Items package
namespace ElleLia.VF.Items.Inventory.Equipment.Data
{
    /// <summary>
    /// The modifiers an equipped item gives to one statistic.
    /// </summary>
    [Serializable]
    public class StatModifiersReference
    {
        public UintID StatID;
        public StatisticModifier[] Modifiers;
    }

    [Serializable]
    public class EquippableData : ItemData
    {
        [SerializeField]
        private GameObject _prefab;

        [SerializeField]
        private float _durability;

        [SerializeField]
        private StatModifiersReference[] _statModifiers;

        public float Durability => _durability;
        public StatModifiersReference[] StatModifiers => _statModifiers;

        /// <summary>
        /// The prefab that shows the item; one model serves every gender and view here.
        /// </summary>
        public GameObject GetPrefab(Gender p_gender, bool p_firstPerson) => _prefab;
    }

    public interface IEquippableItem
    {
        EquippableData EquippableData { get; }
        IEnumerable<StatModifiersReference> StatModifiers { get; }
    }

    /// <summary>
    /// A tool or weapon: equippable, durable and upgradeable (enchanted with runes).
    /// </summary>
    public class EquippableItem : Item, IEquippableItem, IDurableItem, IUpgradeableItem
    {
        public EquippableData EquippableData { get; }
        /// <summary>
        /// Reads through to the shared data, so every item built from the same scheme exposes the
        /// same modifier array.
        /// </summary>
        public IEnumerable<StatModifiersReference> StatModifiers => EquippableData.StatModifiers;
        public float Durability { get; private set; }
        public ItemUpgradesController UpgradesController { get; } = new();

        public EquippableItem(UlongID p_id, Guid p_guid, EquippableData p_data) : base(p_id, p_guid, p_data)
        {
            EquippableData = p_data;
            Durability = p_data.Durability;
        }

        protected override void OnSave(ISaveRegisterController p_register)
        {
            // Keys 0 and 1 are fixed, then upgrade i takes 2+2i for its type name and 3+2i for its
            // register; with two upgrades the keys run 0 to 5.
            p_register.SetValue(0, Durability);
            p_register.SetValue(1, UpgradesController.Upgrades.Count);

            for (int i = 0; i < UpgradesController.Upgrades.Count; i++)
            {
                ItemUpgrade upgrade = UpgradesController.Upgrades[i];
                // A fresh register per upgrade keeps the upgrade's own keys apart from this item's
                // keys.
                var upgradeRegister = new SaveRegister();
                upgrade.Save(upgradeRegister);
                // The assembly-qualified name lets Type.GetType resolve the type on load even when
                // it lives in another assembly.
                p_register.SetValue((uint)(2 + 2 * i), upgrade.GetType().AssemblyQualifiedName);
                p_register.SetValue((uint)(3 + 2 * i), upgradeRegister);
            }
        }

        /// <summary>
        /// Upgrades come back through their parameterless constructor and Load.
        /// </summary>
        protected override void OnLoad(ILoadRegisterController p_register)
        {
            Durability = p_register.GetValue<float>(0);
            // With SaveRegister a missing key reads as default, so an empty register gives
            // Durability 0 and no upgrades.
            int upgradesCount = p_register.GetValue<int>(1);

            for (int i = 0; i < upgradesCount; i++)
            {
                // An unresolvable name makes Type.GetType return null, and
                // Activator.CreateInstance then throws.
                var upgrade = (ItemUpgrade)Activator.CreateInstance(Type.GetType(p_register.GetValue<string>((uint)(2 + 2 * i))));
                upgrade.Load(p_register.GetValue<SaveRegister>((uint)(3 + 2 * i)));
                UpgradesController.AddUpgrade(upgrade);
            }
        }
    }

    public class EquippableItemSchemeSO : ItemSchemeSO
    {
        [SerializeField]
        private EquippableData _data = new EquippableData();

        public override ItemData Data => _data;

        /// <summary>
        /// Every item made here shares the one _data instance; only Durability is copied per item.
        /// </summary>
        protected override Item CreateItem(UlongID p_id, Guid p_guid) => new EquippableItem(p_id, p_guid, _data);
    }
}
