// The host's part: prints what the screen shows (texts, active objects, alphas) and the state behind it.
using System;
using System.Linq;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Rune.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Host;

namespace Example
{
    /// <summary>
    /// Read-only text dump of the live UI, one line per element: helpers pull the alpha, text and
    /// active flags out of named child objects, and each public method prints one screen part.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// Formats the CanvasGroup alpha with at most two decimals, so 0.5 prints "alpha 0.5" and 1
        /// prints "alpha 1". An object without a CanvasGroup makes the property access fail.
        /// </summary>
        private static string Alpha(GameObject p_object) => $"alpha {p_object.GetComponent<CanvasGroup>().alpha:0.##}";
        private static string Text(GameObject p_root, string p_name) => Find<TextMeshProUGUI>(p_root, p_name).text;
        /// <summary>
        /// Keeps only the pairs whose flag is true and appends each as " [mark]" in the given
        /// order. For example (true, "filled"), (false, "selected"), (true, "lock") gives "
        /// [filled] [lock]". With no true flag the result is empty, so the name before it prints
        /// bare.
        /// </summary>
        private static string Marks(params (bool Shown, string Mark)[] p_marks) => string.Concat(p_marks.Where(x => x.Shown).Select(x => $" [{x.Mark}]"));
        /// <summary>
        /// Uses activeInHierarchy rather than activeSelf, so a button under an inactive parent
        /// prints as hidden even if its own object is active.
        /// </summary>
        private static string ButtonState(Button p_button) => $"{(p_button.gameObject.activeInHierarchy ? "shown" : "hidden")}, {(p_button.interactable ? "interactable" : "not interactable")}";

        /// <summary>
        /// Every printed line starts with two spaces; callers add more leading spaces to show
        /// nesting under a panel header.
        /// </summary>
        public static void Line(string p_text) => Console.WriteLine($"  {p_text}");

        public static void Aetts(RunesScene p_scene)
        {
            foreach (var aett in p_scene.RunesManager.Aetts)
            {
                // Each rune prints by its asset name, tagged [attached] only when the aett reports
                // that rune as attached.
                var runes = aett.Scheme.Runes.Select(x => x.name + Marks((aett.HasRuneAttached(x), "attached")));
                Line($"{aett.Scheme.Name}: {(aett.IsLocked ? "locked" : "unlocked")}{(aett.IsCompleted ? ", complete" : "")}; runes: {string.Join(", ", runes)}");
            }
        }

        /// <summary>
        /// Flattens the nested lookup: all stacks from every inner dictionary are joined in
        /// enumeration order, so two stacks print as "Iron x3, Wood x1". An empty inventory prints
        /// "inventory: " with nothing after it.
        /// </summary>
        public static void Inventory(RunesScene p_scene) => Line("inventory: " + string.Join(", ",
            p_scene.Inventory.ItemStacksLookup.Values.SelectMany(x => x.Values).Select(x => $"{x.Item.Name} x{x.Amount}")));

        public static void Statistics(RunesScene p_scene) => Line($"statistics: Health {p_scene.Statistic(RunesScene.Health):0.##}, " +
            $"Stamina {p_scene.Statistic(RunesScene.Stamina):0.##}, Carry Weight {p_scene.Statistic(RunesScene.CarryWeight):0.##}, Attack {p_scene.Statistic(RunesScene.Attack):0.##}");

        public static void Prompt(RunesScene p_scene) => Line($"[Interaction prompt, {Alpha(p_scene.PromptPanel)}] \"{Text(p_scene.PromptPanel, "Object Name")}\" " +
            $"{Text(p_scene.PromptPanel, "Input Text")} {Text(p_scene.PromptPanel, "Action Text")}");

        public static void TablePanel(RunesScene p_scene)
        {
            GameObject panel = p_scene.TablePanel;
            // The cursor prints as "free" when Cursor.visible is true and "locked" otherwise; lock
            // mode itself is not read.
            Line($"[Runes table panel, {Alpha(panel)}; HUD {Alpha(p_scene.HudPanel)}; cursor {(Cursor.visible ? "free" : "locked")}]");
            // All labels are collected once for the whole panel and matched to each aett below by
            // scheme.
            var labels = panel.GetComponentsInChildren<RunesTableUiAettLabel>();
            foreach (RunesTableUIAett aett in panel.GetComponentsInChildren<RunesTableUIAett>())
            {
                // The Lock object is checked first, so an aett showing both Lock and Selection
                // prints "locked". With neither active it prints "active".
                string state = aett.Lock.activeSelf ? "locked" : aett.Selection.activeSelf ? "complete" : "active";
                var runes = aett.GetComponentsInChildren<RunesTableUIRune>().Select(x => Text(x.gameObject, "Label") +
                    Marks((Find(x.gameObject, "Filled").activeSelf, "filled"), (x.Selection.activeSelf, "selected"), (Find(x.gameObject, "Lock").activeSelf, "lock")));
                Line($"  {aett.AettScheme.Name} [{state}]: {string.Join(", ", runes)}");

                // First throws when no label's controller has this aett's scheme, so every table
                // aett needs a matching label under the panel.
                GameObject label = labels.First(x => x.CurrentAettController.Scheme == aett.AettScheme).gameObject;
                GameObject player = Find(label, "Player_Bonus"), settlement = Find(label, "Settlement_Bonus");
                Line($"    label: \"{Text(player, "Text")}\" ({Alpha(player)}), \"{Text(settlement, "Text")}\" ({Alpha(settlement)})");
            }

            GameObject info = Find(panel, "Rune_Info");
            // Name, icon and description are read only while Rune_Info is active; otherwise the
            // line just says hidden.
            Line(info.activeSelf ? $"  rune info: {Text(info, "Rune_Name")}, icon {Find<Image>(info, "Rune_Symbol").sprite}, \"{Text(info, "Rune_Desc")}\"" : "  rune info: hidden");
            Line($"  confirm: {Alpha(Find(panel, "Btn_Confirm_Group"))}, {ButtonState(Find<Button>(panel, "Btn_Confirm"))}");
        }

        public static void CraftingPanel(RunesScene p_scene)
        {
            GameObject panel = p_scene.CraftingPanel;
            Line($"[Runes crafting panel, {Alpha(panel)}; HUD {Alpha(p_scene.HudPanel)}]");
            foreach (RunesCraftingUiAett aett in panel.GetComponentsInChildren<RunesCraftingUiAett>())
            {
                var runes = aett.GetComponentsInChildren<RunesCraftingUiRune>().Select(x => x.Scheme.name +
                    Marks((Find(x.gameObject, "Lock").activeSelf, "lock"), (Find(x.gameObject, "Selection").activeSelf, "selected")));
                // Scans only the aett's direct children for one named "Lock", so the per-rune
                // "Lock" objects deeper down are not picked up. First throws if no such child
                // exists.
                GameObject aettLock = Enumerable.Range(0, aett.transform.childCount).Select(aett.transform.GetChild).First(x => x.name == "Lock").gameObject;
                Line($"  {Text(aett.gameObject, "Name")}{Marks((aettLock.activeSelf, "aett locked"))}: {string.Join(", ", runes)}");
            }

            GameObject tooltip = Find(panel, "Tooltip");
            if (tooltip.activeSelf)
            {
                // Each material prints as its Amount text followed by its Name text, in child
                // order.
                var materials = tooltip.GetComponentsInChildren<RunesCraftingUiTooltipMaterial>().Select(x => $"{Text(x.gameObject, "Amount")} {Text(x.gameObject, "Name")}");
                Line($"  tooltip: icon {Find<Image>(tooltip, "Icon").sprite}, {Text(tooltip, "Name")}, \"{Text(tooltip, "Description")}\"; materials: {string.Join(", ", materials)}");
            }
            else Line("  tooltip: hidden");
            Line($"  craft: {Alpha(Find(panel, "Btn_Craft_Group"))}, {ButtonState(Find<Button>(panel, "Btn_Craft"))}");
        }

        public static void EnchantingPanel(RunesScene p_scene)
        {
            GameObject panel = p_scene.EnchantingPanel;
            Line($"[Enchanting panel, {Alpha(panel)}; HUD {Alpha(p_scene.HudPanel)}]");

            // Tabs come from the runtime elements of the "Tabs" UiElement, and each is expected to
            // carry a RuneEnchantingUiTab.
            var tabs = Find<UiElement>(panel, "Tabs").RuntimeElements.Select(x => x.GetComponent<RuneEnchantingUiTab>());
            Line($"  tabs: {string.Join(", ", tabs.Select(x => x.Icon.sprite + Marks((x.Selection.activeSelf, "selected"))))}");
            Line("  items: name | type | durability | weight | value");
            foreach (var item in Find<UiElement>(panel, "Items").RuntimeElements.Select(x => x.GetComponent<RuneEnchantingUiItem>()))
            {
                // Joins the sprite of every enchant icon on the item. An item with no enchants
                // yields an empty string, so the enchants mark below is left out.
                string enchants = string.Join(", ", item.GetComponentsInChildren<RuneEnchantingUiEnchant>().Select(x => Find<Image>(x.gameObject, "Icon").sprite));
                Line($"    {item.Name.text} | {item.Type.text} | {item.Durability.text} | {item.Weight.text} | {item.Value.text}" +
                     Marks((item.Selection.activeSelf, "selected"), (enchants != "", $"enchants: {enchants}")));
            }

            GameObject info = Find(panel, "Information");
            string enchanted = Find(info, "Enchants").activeSelf ? $"enchanted: {Find<Image>(info, "Enchants_Icon").sprite} \"{Text(info, "Enchants_Label")}\"" : "not enchanted";
            Line($"  information: {Text(info, "Name")}, \"{Text(info, "Description")}\", damage {Text(info, "Damage")}, durability {Text(info, "Durability")}, " +
                 $"weight {Text(info, "Weight")}, value {Text(info, "Value")}, {enchanted}");
            // GetComponentsInChildren includes the holder's own Transform first, which Skip(1)
            // drops. The parent-name filter then keeps only direct children, so nested parts of a
            // rendered model are not listed.
            Line($"  render: {string.Join(", ", Find(panel, "Render Holder").GetComponentsInChildren<Transform>().Skip(1).Where(x => x.parent.name == "Render Holder").Select(x => x.name))}");

            var runes = Find<UiElement>(panel, "Runes").RuntimeElements.Select(x => x.GetComponent<RuneEnchantingUiRune>());
            Line($"  runes: {string.Join(", ", runes.Select(x => x.Rune.name + Marks((x.Lock.activeSelf, "lock"), (x.Selection.activeSelf, "selected"))))}");
            GameObject runeInfo = Find(panel, "Rune_Information");
            // Unlike the other info blocks, this one prints without checking whether
            // Rune_Information is active.
            Line($"  rune information: {Text(runeInfo, "Name")}, icon {Find<Image>(runeInfo, "Icon").sprite}, \"{Text(runeInfo, "Description")}\"");
        }
    }
}
