/*
 * Tests enchanting held tools through the enchanting panel: listing the player's upgradeable
 * items, picking a rune and pressing Enchant to attach a rune statistic upgrade. Helpers find the
 * panel's Items and Runes UiElements by name and click their runtime elements. Those elements are
 * made from templates, so an index follows the order the list shows.
 */
using System.Linq;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Presentation;
using Example;
using TMPro;
using UnityEngine;
using Xunit;
using static Example.Host;

namespace Tests
{
    public class EnchantingTests : SceneTest
    {
        /// <summary>
        /// The held Iron Axe seen as an upgradeable item, so its upgrades can be read directly.
        /// </summary>
        private IUpgradeableItem Axe => (IUpgradeableItem)Scene.Held("Iron Axe");
        private UiElement Element(string p_name) => Find<UiElement>(Scene.EnchantingPanel, p_name);
        /// <summary>
        /// The Name text of each item row in list order, which the sort test compares.
        /// </summary>
        private string[] ItemNames => Element("Items").RuntimeElements.Select(x => x.GetComponent<RuneEnchantingUiItem>().Name.text).ToArray();

        /// <summary>
        /// Leaves the item selection as it is; the first test shows the Iron Axe is what gets
        /// enchanted. The one frame is expected to finish the enchant.
        /// </summary>
        private void Enchant(int p_rune)
        {
            Click(Element("Runes").RuntimeElements[p_rune]);
            Click(Find(Scene.EnchantingPanel, "Buttons"), "Btn_Enchant");
            Frames(1);
        }

        [Fact]
        public void Enchanting_gives_the_item_the_runes_tool_upgrade()
        {
            Assert.True(Use(Scene.Enchanting));
            Assert.Equal(new[] { "Iron Axe", "Steel Pickaxe" }, ItemNames);
            Assert.Equal("120", Element("Items").RuntimeElements[0].GetComponent<RuneEnchantingUiItem>().Durability.text);
            // The render holder shows the model of the first listed item.
            Assert.Equal("Iron Axe Model", Find(Scene.EnchantingPanel, "Render Holder").transform.GetChild(0).name);

            Enchant(0);

            var upgrade = Axe.UpgradesController.GetUpgrade<RuneStatisticItemUpgrade>();
            // Rune 0 in the list is Fehu: the upgrade records Fehu's ElementID.
            Assert.Equal(Scene.Rune("Fehu").ElementID, upgrade.RuneId);
            Assert.Equal(1, Scene.Count("Fehu"));
            Assert.Equal("+5% Attack", Find<TextMeshProUGUI>(Scene.EnchantingPanel, "Enchants_Label").text);

            upgrade.Activate(Scene.Player);
            // Worked number: base attack 10 plus 5% gives 10.5, and deactivating brings it back to
            // 10. Both are compared to three decimal places.
            Assert.Equal(10.5f, Scene.Statistic(RunesScene.Attack), 3);
            upgrade.Deactivate(Scene.Player);
            Assert.Equal(10f, Scene.Statistic(RunesScene.Attack), 3);
        }

        [Fact]
        public void An_enchanted_item_gets_no_second_upgrade_and_keeps_the_rune()
        {
            Use(Scene.Enchanting);
            Enchant(0);
            Enchant(1);

            // Rune 1 is refused on the already enchanted axe: it keeps one upgrade and the Uruz
            // count stays at 1.
            Assert.Single(Axe.UpgradesController.Upgrades);
            Assert.Equal(1, Scene.Count("Uruz"));
        }

        [Fact]
        public void A_rune_the_player_lacks_is_locked_and_enchants_nothing()
        {
            Use(Scene.Enchanting);
            // Rune 8 is one the player lacks, so its row shows the Lock child.
            Assert.True(Element("Runes").RuntimeElements[8].GetComponent<RuneEnchantingUiRune>().Lock.activeSelf);

            Enchant(8);

            Assert.Empty(Axe.UpgradesController.Upgrades);
            // The refused enchant leaves the upgrades empty and starts no processing.
            Assert.False(Scene.Enchanting.IsProcessing);
        }

        [Fact]
        public void An_item_without_a_model_leaves_the_render_empty()
        {
            // Clears the _prefab field of the axe's equippable data, so the first item has no
            // model to render.
            Set(((IEquippableItem)Scene.Held("Iron Axe")).EquippableData, ("_prefab", null));
            Transform holder = Find(Scene.EnchantingPanel, "Render Holder").transform;

            Assert.True(Use(Scene.Enchanting));
            Assert.Equal(0, holder.childCount);
            Click(Element("Items").RuntimeElements[1]);
            // Picking the pickaxe puts its model in the holder; going back to the axe empties it,
            // so the old model is removed on each switch.
            Assert.Equal("Steel Pickaxe Model", holder.GetChild(0).name);
            Click(Element("Items").RuntimeElements[0]);
            Assert.Equal(0, holder.childCount);
        }

        [Fact]
        public void Sort_buttons_order_the_list_by_their_column()
        {
            Use(Scene.Enchanting);
            Click(Scene.EnchantingPanel, "Btn_Value");
            // Value puts Steel Pickaxe first, while Durability gives back Iron Axe first.
            Assert.Equal(new[] { "Steel Pickaxe", "Iron Axe" }, ItemNames);
            Click(Scene.EnchantingPanel, "Btn_Durability");
            Assert.Equal(new[] { "Iron Axe", "Steel Pickaxe" }, ItemNames);
        }
    }
}
