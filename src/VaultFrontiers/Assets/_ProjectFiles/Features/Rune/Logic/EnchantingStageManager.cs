/*
 * Runs a timed enchanting step at a work station. A caller first caches an upgradeable item and a
 * rune through CreateTransaction. Processing then counts a timer down on each tick, and on exit
 * the rune's tool effect from the rune effects database is applied to the item as an upgrade. A
 * successful upgrade removes one rune from the instigator's inventory and raises OnEnchanted. The
 * cached pair is cleared after every exit, so each enchant needs a new transaction.
 */
using System;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Inventory.Logic;

namespace ElleLia.VF.Rune.Logic
{
    public class EnchantingStageManager : WorkStationStageManager
    {
        internal event Action OnEnchanted;
        
        private readonly EnchantingStageConfigSO _config;
        
        private float _timer;
        
        private IUpgradeableItem _cacheItem;
        private RuneItem _cacheRuneItem;
        
        public override string InteractableName => _config.Name;
        
        public EnchantingStageManager(IObjectContainer p_container, EnchantingStageConfigSO p_config, WorkStationStageData p_stageData) : base(p_container, p_config, p_stageData)
        {
            _config = p_config;
        }

        protected override void OnInitialized()
        {
            // The starting check answers false while a process is already running.
            OnStarting += _ =>
            {
                return !IsProcessing;
            };
            
            _autoExitInteraction = false;
        }

        protected override void OnDisposed()
        {
        }

        protected override void OnProcess()
        {
            // With the timer at zero, the first OnTick subtracts Time.deltaTime, finds the timer
            // at or below zero and calls ExitProcess.
            _timer = 0;
        }

        protected override void OnExitProcess()
        {
            RuneEffectsDatabaseSO database =
                Container.Scene.Project.Databases.GetElement<RuneEffectsDatabaseSO>(false);
            
            if (database != null)
            {
                // The lookup key is a UintID built from only the Uint1 part of the rune item's ID.
                // The same key is used for the upgrade in AddEnchantToCacheItem.
                UintID runeId = new UintID(_cacheRuneItem.ID.Uint1);
                RuneEffectsGroupSO runeEffect = database.GetElementByRuneId(runeId);
                
                AddEnchantToCacheItem(runeEffect.ToolEffect);
            }

            // Cleared whether or not an enchant was applied, so a later exit without a new
            // CreateTransaction has nothing cached.
            _cacheItem = null;
            _cacheRuneItem = null;
        }

        protected override void OnTick()
        {
            _timer -= Time.deltaTime;
            
            if (_timer <= 0)
            {
                ExitProcess();
            }
        }

        internal bool CreateTransaction(Item p_item, RuneItem p_rune)
        {
            // Any item that does not implement IUpgradeableItem leaves the cache untouched and
            // returns false.
            if (p_item is not IUpgradeableItem upgradeableItem)
            {
                return false;
            }

            _cacheItem = upgradeableItem;
            _cacheRuneItem = p_rune;

            return true;
        }

        private void AddEnchantToCacheItem(RuneEffectSO p_runeEffect)
        {
            if (p_runeEffect == null)
            {
                return;
            }

            // An item that already has a RuneItemUpgrade gets no second one, and the rune stays in
            // the inventory.
            if (_cacheItem.UpgradesController.HasUpgrade<RuneItemUpgrade>())
            {
                return;
            }
            
            IInventoryObjectManager inventory = _interaction.Instigator.Container.GetElement<IInventoryObjectManager>(true);
            UintID runeId = new UintID(_cacheRuneItem.ID.Uint1);

            ItemUpgrade upgrade = p_runeEffect.GetUpgrade(runeId);            
            
            if (_cacheItem.UpgradesController.AddUpgrade(upgrade))
            {
                // One rune is consumed only after AddUpgrade reports success.
                inventory.Remove(_cacheRuneItem, 1);

                OnEnchanted?.Invoke();
            }
        }
    }
}
