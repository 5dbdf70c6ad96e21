/*
 * Checks that runes, aetts and enchants survive a save and load. The same tests cover the aett
 * quest node's events, FillAett, the runes value modifier, LockRune, and removing a rune from a
 * completed aett. The save test disposes its scene and builds a new one on the same SavePath
 * before loading, so the base Dispose still deletes that file. Quest tests count node events in a
 * field that xUnit resets with each new test instance.
 */
using System.Linq;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using Example;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;
using static Example.Host;

namespace Tests
{
    public class SaveAndQuestTests : SceneTest
    {
        /// <summary>
        /// Counts of OnUpdate and OnProcess raised by nodes built through EnabledNode. The count
        /// starts at (0, 0) in every test.
        /// </summary>
        private (int Updates, int Processes) _published;

        private RuneAettQuestNode EnabledNode(int p_aett)
        {
            // The node's private fields are set by name. The {0} in the description is filled with
            // the aett's name, giving "Complete Heimdall's Aett" for the second aett.
            var node = Asset<RuneAettQuestNode>("Quest", ("_aettScheme", Scene.Aetts[p_aett]), ("_description", new LocalizedString("Complete {0}")));
            // Handlers are attached before Initialize and Enable so that events raised during
            // Enable are counted too.
            node.OnUpdate += _ => _published.Updates++;
            node.OnProcess += _ => _published.Processes++;
            node.Initialize(Scene.Player);
            node.Enable(Scene.Player);
            return node;
        }

        [Fact]
        public void Loading_the_save_restores_unlocked_and_attached_runes_and_enchants()
        {
            ReadScroll("Fehu");
            Use(Scene.Table);
            foreach (string rune in RunesScene.RuneNames[0]) Attach(rune);
            Scene.Input.PressClosePanel();
            Use(Scene.Enchanting);
            Click(Find(Scene.EnchantingPanel, "Buttons"), "Btn_Enchant");
            Frames(1);
            Scene.Save.Save();
            // Disposing and rebuilding the scene with the same save path makes Load read what Save
            // just wrote.
            Scene.Dispose();

            Scene = new RunesScene(SavePath);
            Scene.Save.Load();

            // Only Fehu's scroll was read, so it is the only unlocked rune after loading.
            Assert.Equal(new[] { "Fehu" }, Scene.Runes.Where(Scene.RunesManager.IsRuneUnlocked).Select(x => x.name));
            Assert.True(Scene.RunesManager.Aetts[0].IsCompleted);
            Assert.False(Scene.RunesManager.Aetts[1].IsLocked);
            Assert.True(Find(Scene.RunesTable.gameObject, "Table_Wunjo").activeSelf);
            Assert.Equal(116, Scene.Statistic(RunesScene.Health), 3);
            // The attached Uruz was taken from the inventory, and the count of 0 is restored by
            // the load.
            Assert.Equal(0, Scene.Count("Uruz"));

            var axe = (IUpgradeableItem)Scene.Held("Iron Axe");
            var upgrade = axe.UpgradesController.GetUpgrade<RuneStatisticItemUpgrade>();
            Assert.Equal(Scene.Rune("Fehu").ElementID, upgrade.RuneId);
            // Activating the restored Fehu upgrade on the player sets Attack to 10.5.
            upgrade.Activate(Scene.Player);
            Assert.Equal(10.5f, Scene.Statistic(RunesScene.Attack), 3);
        }

        [Fact]
        public void Quest_node_publishes_when_its_aett_completes()
        {
            RuneAettQuestNode node = EnabledNode(1);
            Assert.Equal("Complete Heimdall's Aett", node.Text);
            Assert.Equal((0, 0), _published);

            // Filling the second aett raises exactly one update and one process on its node.
            Scene.RunesManager.FillAett(1);
            Assert.Equal((1, 1), _published);
        }

        [Fact]
        public void Quest_node_enabled_on_a_complete_aett_processes_at_once()
        {
            // The aett is completed before the node is enabled, so Enable publishes at once.
            Scene.RunesManager.FillAett(0);
            EnabledNode(0);
            Assert.Equal((1, 1), _published);
        }

        [Fact]
        public void FillAett_completes_the_aett_with_that_index()
        {
            Scene.RunesManager.FillAett(1);
            // Only the second aett is completed, and the third unlocks because completing an aett
            // unlocks the next one.
            Assert.Equal(new[] { false, true, false }, Scene.RunesManager.Aetts.Select(x => x.IsCompleted));
            Assert.False(Scene.RunesManager.Aetts[2].IsLocked);
            Assert.Equal(120, Scene.Statistic(RunesScene.Health), 3);
        }

        [Fact]
        public void Runes_value_modifier_raises_the_value_of_crafted_runes()
        {
            // The modifier returns 0.5, and with it the crafted Hagalaz's value reads 15.
            Scene.RunesManager.OnGetRunesValueModifier += () => 0.5f;
            ReadScroll("Hagalaz");
            Scene.Give("Iron Ingot", 1);
            Use(Scene.Bench);
            Click(Scene.CraftingPanel, "Rune_Hagalaz");
            Click(Scene.CraftingPanel, "Btn_Craft");
            // Advances four frames after the craft click before the crafted rune is looked up in
            // the inventory.
            Frames(4);

            Item rune = Scene.Held("Hagalaz");
            Assert.Equal(15f, rune.GetValue(), 3);
        }

        [Fact]
        public void LockRune_hides_its_shelf_object_and_locks_it_for_crafting()
        {
            ReadScroll("Fehu");
            Assert.True(Scene.RunesManager.LockRune(Scene.Rune("Fehu")));

            Assert.False(Find(Scene.CraftingBench.gameObject, "Shelf_Fehu").activeSelf);
            Use(Scene.Bench);
            Assert.True(Find(Find(Scene.CraftingPanel, "Rune_Fehu"), "Lock").activeSelf);
        }

        [Fact]
        public void Removing_a_rune_from_a_complete_aett_depletes_it_and_locks_the_next()
        {
            Use(Scene.Table);
            foreach (string rune in RunesScene.RuneNames[0]) Attach(rune);
            // The table and the manager share one Aetts instance, so removing a rune at the table
            // changes the manager's state.
            Assert.Same(Scene.RunesManager.Aetts, Scene.Table.Aetts);

            Assert.True(Scene.Table.RemoveRune(Scene.Rune("Fehu")));

            Assert.False(Scene.Table.HasRune(Scene.Rune("Fehu")));
            Assert.False(Find(Scene.RunesTable.gameObject, "Table_Fehu").activeSelf);
            Assert.False(Scene.RunesManager.Aetts[0].IsCompleted);
            Assert.True(Scene.RunesManager.Aetts[1].IsLocked);
            // Removing Fehu takes away its own 2% and the aett's 10% bonus, so 116 − 2 − 10 = 104.
            Assert.Equal(104, Scene.Statistic(RunesScene.Health), 3);
        }
    }
}
