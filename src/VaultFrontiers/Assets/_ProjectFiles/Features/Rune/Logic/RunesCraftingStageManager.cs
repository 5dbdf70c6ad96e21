/*
 * Workstation crafting stage that turns an order into a rune item over time. CreateTransaction
 * stores the order's scheme if nothing is processing and the user holds every needed material.
 * OnProcess then starts a countdown, and OnTick, when it expires, adds the item to the user's
 * inventory, removes materials only if that add succeeded, and ends the process. Separately, it
 * listens to the scene runes manager and shows or hides the shelf GameObject tied to each rune
 * scheme as runes are unlocked or locked.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Production.Workbench.Data;
using ElleLia.VF.Production.Workbench.Logic;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    /// <summary>
    /// Inspector pair that links a rune scheme to the shelf object shown while that rune is
    /// unlocked.
    /// </summary>
    [Serializable]
    public class ScrollShelfReference
    {
        public RuneSchemeSO Scheme;
        public GameObject GameObject;
    }

    public class RunesCraftingStageManager : WorkStationStageManager
    {
        public WorkStationItemSchemeSO ActiveScheme => _activeScheme;

        private readonly ScrollShelfReference[] _shelfReferences;
        private readonly WorkbenchStageConfigSO _config;

        private IRunesSceneManager _runesManager;

        private WorkStationItemSchemeSO _activeScheme;
        /// <summary>
        /// Seconds left on the active order; set in OnProcess and counted down in OnTick.
        /// </summary>
        private float _timer;

        public RunesCraftingStageManager(IObjectContainer p_container, WorkbenchStageConfigSO p_config, WorkStationStageData p_stageData, ScrollShelfReference[] p_shelfReferences) : base(p_container, p_config, p_stageData)
        {
            _shelfReferences = p_shelfReferences;
            _config = p_config;
        }

        protected override void OnInitialized()
        {
            // Vetoes a start while a process is already running.
            OnStarting += (WorkStationStartingParameters _) => !IsProcessing;
            _autoExitInteraction = false;

            // Resolved here rather than in the constructor, and unsubscribed in OnDisposed.
            _runesManager = Container.Scene.GetElement<IRunesSceneManager>(true);

            _runesManager.OnRuneLocked += RuneLockedHandler;
            _runesManager.OnRuneUnlocked += RuneUnlockedHandler;
        }

        protected override void OnDisposed()
        {
            _runesManager.OnRuneLocked -= RuneLockedHandler;
            _runesManager.OnRuneUnlocked -= RuneUnlockedHandler;
        }

        protected override void OnProcess()
        {
            Debug.Log($"Runes crafting: Process");
            // Needs _activeScheme, which CreateTransaction sets before processing begins.
            _timer = _activeScheme.ProductionTime;
        }

        protected override void OnTick()
        {
            Debug.Log($"Runes crafting: Tick");

            _timer -= Time.deltaTime;

            // Strictly below zero: with ProductionTime 3 and 0.5 s per tick, the sixth tick leaves
            // exactly 0 and the seventh finishes.
            if (_timer < 0)
            {
                var inventoryManager = User.Container.GetElement<IInventoryObjectManager>(true);

                // Materials are taken only after the item lands in the inventory, so a failed add
                // keeps them.
                if (AddItemToInventory(inventoryManager, _activeScheme))
                    RemoveMaterialsFromInventory(inventoryManager, _activeScheme.NeededMaterials);

                // The process ends and the scheme is cleared even when the add failed.
                ExitProcess();
                _activeScheme = null;
            }
        }

        internal bool CreateTransaction(WorkbenchOrder p_order)
        {
            if (IsProcessing)
                return false;

            if (CheckRequirements(p_order.Scheme) == false)
                return false;

            _activeScheme = p_order.Scheme;
            return true;
        }

        /// <summary>
        /// Linear search of the config's schemes for the one that produces this rune; returns null
        /// if none does.
        /// </summary>
        internal WorkStationItemSchemeSO GetScheme(RuneSchemeSO p_runeScheme)
        {
            foreach (WorkStationItemSchemeSO scheme in _config.Schemes)
            {
                if (scheme.ItemScheme == p_runeScheme)
                {
                    return scheme;
                }
            }

            return null;
        }

        private void RuneLockedHandler(RuneSchemeSO p_scheme)
        {
            var scrollShelfGameObject = GetScrollShelfGameObject(p_scheme);
            scrollShelfGameObject?.SetActive(false);
        }

        private void RuneUnlockedHandler(RuneSchemeSO p_scheme)
        {
            var scrollShelfGameObject = GetScrollShelfGameObject(p_scheme);
            scrollShelfGameObject?.SetActive(true);
        }

        private GameObject GetScrollShelfGameObject(RuneSchemeSO p_runeScheme)
        {
            // First match wins; null when the scheme has no shelf, which the handlers then skip.
            foreach (ScrollShelfReference shelfReference in _shelfReferences)
            {
                if (shelfReference.Scheme == p_runeScheme)
                    return shelfReference.GameObject;
            }

            return null;
        }

        private bool AddItemToInventory(IInventoryObjectManager p_inventoryManager, WorkStationItemSchemeSO p_scheme)
        {
            Item runeItem = p_scheme.ItemScheme.CreateEntityInstance(Container.Scene, 0, "", true);

            //rune value is determined by runes manager
            runeItem.OnGetValueModifiers += (Item _) => _runesManager.GetRunesValueModifier();

            // Adds p_scheme.Amount of the new item in one call.
            return p_inventoryManager.Add(runeItem, p_scheme.Amount);
        }

        private void RemoveMaterialsFromInventory(IInventoryObjectManager p_inventoryManager, InspectorItem[] p_materialItems)
        {
            for (int i = 0; i < p_materialItems.Length; i++)
            {
                p_inventoryManager.Remove(p_materialItems[i].ItemReference);
            }
        }

        private bool CheckRequirements(WorkStationItemSchemeSO p_scheme)
        {
            return CheckUserRequirements(p_scheme);
        }

        /// <summary>
        /// Stops at the first material whose inventory amount is below the required amount; a
        /// scheme with no materials passes.
        /// </summary>
        private bool CheckUserRequirements(WorkStationItemSchemeSO p_scheme)
        {
            IInventoryObjectManager inventory = User.Container.GetElement<IInventoryObjectManager>(true);

            var result = true;

            foreach (var materialItem in p_scheme.NeededMaterials)
            {
                if (inventory.GetItemAmount(materialItem.ItemReference.ItemScheme) < materialItem.ItemReference.GetAmount())
                {
                    result = false;
                    break;
                }
            }

            return result;
        }
    }
}
