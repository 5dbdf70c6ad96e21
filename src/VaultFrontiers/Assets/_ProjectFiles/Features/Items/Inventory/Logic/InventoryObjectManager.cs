/*
 * Keeps one object's inventory as stacks nested by item ID and stack key, and joins the scene's
 * save manager so the stacks are written to and rebuilt from the save file. Add merges into an
 * existing stack with the same ID and key; Remove shrinks a stack and drops it at zero, and drops
 * the ID entry once no stacks remain. InitializeElement must run before this inventory can be
 * saved or loaded. Queries by scheme match only Uint1 of the item ID, which Load treats as the
 * scheme's ID, so they count across every stack of that scheme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Save.Data;
using ElleLia.VF.Save.Logic;
using UnityEngine;

// Items package
namespace ElleLia.VF.Items.Inventory.Logic
{
    /// <summary>
    /// The items an object holds, in stacks: item ID, then stack key ("" for stackable items, the guid for an
    /// upgradeable one, which holds its own upgrades).
    /// </summary>
    public interface IInventoryObjectManager : ILogicManager<IObjectContainer>
    {
        Dictionary<UlongID, Dictionary<string, ItemStack>> ItemStacksLookup { get; }

        bool HasItem(ItemSchemeSO p_scheme, int amount = 1);
        bool HasItem(UlongID p_id, string p_stackKey, int amount);
        int GetItemAmount(ItemSchemeSO p_scheme);
        ItemStack GetStack(UlongID p_id, string p_stackKey);
        bool Add(Item p_item, int amount);
        bool Remove(UlongID p_id, string p_stackKey = "", int amount = 1);
        bool Remove(Item p_item, int amount);
        bool Remove(ItemReference p_reference);
    }

    public class InventoryObjectManager : LogicManager<IObjectContainer>, IInventoryObjectManager
    {
        /// <summary>
        /// SaveSceneManager stores this inventory's register under the reference's Guid and routes
        /// it back by the same Guid on load.
        /// </summary>
        private readonly SaveContainerElementRefSO _saveReference;
        private ISaveSceneManager _saveSceneManager;

        public Dictionary<UlongID, Dictionary<string, ItemStack>> ItemStacksLookup { get; } = new();

        public InventoryObjectManager(IObjectContainer p_container, SaveContainerElementRefSO p_saveReference) : base(p_container)
        {
            _saveReference = p_saveReference;
        }

        public void InitializeElement()
        {
            // Subscribing here rather than in the constructor means this inventory takes no part
            // in save or load until InitializeElement runs.
            _saveSceneManager = Container.Scene.GetElement<ISaveSceneManager>(true);
            _saveSceneManager.SubscribeRegister(_saveReference, Save, Load);
        }

        public void DisposeElement()
        {
            // SaveSceneManager removes by tuple equality; delegates made from the same methods on
            // this instance compare equal, so this matches the subscription.
            _saveSceneManager.UnsubscribeRegister(_saveReference, Save, Load);
        }

        public bool HasItem(ItemSchemeSO p_scheme, int amount = 1) => GetItemAmount(p_scheme) >= amount;

        /// <summary>
        /// With no stack the lifted comparison null &gt;= amount is false, so a missing stack gives
        /// false even for amount 0.
        /// </summary>
        public bool HasItem(UlongID p_id, string p_stackKey, int amount) => GetStack(p_id, p_stackKey)?.Amount >= amount;

        /// <summary>
        /// Scans the whole lookup; two upgradeable items of one scheme, each alone in its
        /// guid-keyed stack of 1, count as 2.
        /// </summary>
        public int GetItemAmount(ItemSchemeSO p_scheme) => ItemStacksLookup
            .Where(x => x.Key.Uint1 == p_scheme.ElementID.Value)
            .Sum(x => x.Value.Values.Sum(stack => stack.Amount));

        public ItemStack GetStack(UlongID p_id, string p_stackKey) =>
            ItemStacksLookup.TryGetValue(p_id, out var stacks) && stacks.TryGetValue(p_stackKey, out ItemStack stack) ? stack : null;

        public bool Add(Item p_item, int amount)
        {
            // Amounts of zero or less are rejected, so no stack is ever created empty.
            if (p_item == null || amount <= 0) return false;

            string stackKey = GetStackKey(p_item);
            ItemStack stack = GetStack(p_item.ID, stackKey);
            // An existing stack only grows; it keeps the Item it was created with, and p_item
            // itself is not stored.
            if (stack != null)
            {
                stack.Amount += amount;
                return true;
            }

            // The inner dictionary is created with an ID's first stack.
            if (!ItemStacksLookup.TryGetValue(p_item.ID, out var stacks)) ItemStacksLookup[p_item.ID] = stacks = new();
            stacks[stackKey] = new ItemStack(p_item, amount);
            return true;
        }

        public bool Remove(UlongID p_id, string p_stackKey = "", int amount = 1)
        {
            ItemStack stack = GetStack(p_id, p_stackKey);
            // Fails without changes when the stack is missing or too small; removing 3 from a
            // stack of 2 returns false and leaves 2.
            if (stack == null || stack.Amount < amount) return false;

            stack.Amount -= amount;
            if (stack.Amount == 0)
            {
                // After this, GetStack returns null and HasItem false for the emptied stack.
                ItemStacksLookup[p_id].Remove(p_stackKey);
                if (ItemStacksLookup[p_id].Count == 0) ItemStacksLookup.Remove(p_id);
            }
            return true;
        }

        public bool Remove(Item p_item, int amount) => Remove(p_item.ID, GetStackKey(p_item), amount);

        /// <summary>
        /// Removes the reference's amount of its scheme, from as many stacks as it takes.
        /// </summary>
        public bool Remove(ItemReference p_reference)
        {
            // The total is checked first so either the whole amount is removed or nothing is.
            int left = p_reference.GetAmount();
            if (GetItemAmount(p_reference.ItemScheme) < left) return false;

            // ToArray copies the stacks because each Remove may delete entries from the
            // dictionaries being walked; needing 5 from stacks of 3 and 4 (in enumeration order)
            // takes 3, then 2, leaving 2.
            foreach (ItemStack stack in ItemStacksLookup.Where(x => x.Key.Uint1 == p_reference.ItemScheme.ElementID.Value)
                         .SelectMany(x => x.Value.Values).ToArray())
            {
                int amount = Math.Min(left, stack.Amount);
                // The key is recomputed from the stack's own item, the same item whose key placed
                // the stack.
                Remove(stack.Item, amount);
                left -= amount;
                if (left == 0) break;
            }
            return true;
        }

        private static string GetStackKey(Item p_item) => p_item is IUpgradeableItem ? p_item.Guid.ToString() : "";

        private void Save(ISaveRegisterController p_register)
        {
            // Three parallel arrays share one index (ID at key 0, guid at 1, amount at 2), and
            // stack i's item register goes to key 3+i; two stacks use keys 0 to 4.
            ItemStack[] stacks = ItemStacksLookup.Values.SelectMany(x => x.Values).ToArray();
            p_register.SetValue(0, stacks.Select(x => x.Item.ID).ToArray());
            p_register.SetValue(1, stacks.Select(x => x.Item.Guid.ToString()).ToArray());
            p_register.SetValue(2, stacks.Select(x => x.Amount).ToArray());

            for (int i = 0; i < stacks.Length; i++)
            {
                var itemRegister = new SaveRegister();
                stacks[i].Item.Save(itemRegister);
                p_register.SetValue((uint)(3 + i), itemRegister);
            }
        }

        private void Load(ILoadRegisterController p_register)
        {
            var database = Container.Scene.Project.Databases.GetElement<ItemsDatabaseSO>(true);
            UlongID[] ids = p_register.GetValue<UlongID[]>(0);
            string[] guids = p_register.GetValue<string[]>(1);
            int[] amounts = p_register.GetValue<int[]>(2);

            // Clearing first makes a load replace the inventory rather than add to it.
            ItemStacksLookup.Clear();
            for (int i = 0; i < ids.Length; i++)
            {
                // Only Uint1 selects the scheme; Uint2 is passed on to CreateEntityInstance with
                // the saved guid.
                ItemSchemeSO scheme = database.GetElementByID(new UintID(ids[i].Uint1), false);
                if (scheme == null)
                {
                    Debug.LogError($"Failed to find item scheme of item \"{ids[i]}\"");
                    // A stack with no scheme is skipped and its register at 3+i is never read;
                    // later stacks still load from their own index.
                    continue;
                }

                Item item = scheme.CreateEntityInstance(Container.Scene, ids[i].Uint2, guids[i], false);
                item.Load(p_register.GetValue<SaveRegister>((uint)(3 + i)));
                // Add recomputes the stack key from the rebuilt item and drops a saved amount of
                // zero or less.
                Add(item, amounts[i]);
            }
        }
    }
}
