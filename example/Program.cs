// The host's part: starts the Runes scene and plays each job as a player would, printing what the screen shows.
using System;
using System.Linq;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using UnityEngine;
using UnityEngine.Localization;
using static Example.Host;
using static Example.Screen;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Both scenes use this path, so the second scene in PlaySaveAndLoad reads back exactly the
        /// file the first one wrote.
        /// </summary>
        private const string SAVE_PATH = "runes.save.json";

        /// <summary>
        /// Title starts with a newline so each job's heading stands apart, and Step lines sit under
        /// it as dash items.
        /// </summary>
        private static void Title(string p_text) => Console.WriteLine($"\n== {p_text}");
        private static void Step(string p_text) => Console.WriteLine($"- {p_text}");

        /// <summary>
        /// The jobs share one scene and run in order, and each relies on the state the earlier ones
        /// leave. The table job completes Freyr's Aett before the quest node checks it, the scrolls
        /// unlock Fehu and Hagalaz before crafting, and the Heimdall node stays enabled through the
        /// manager calls. It is disabled only before saving.
        /// </summary>
        public static void Main()
        {
            // Only two kinds of log reach the output: any message starting with "Wwise" is printed
            // as a sound line, and it is tested first, so a Wwise error still prints as sound.
            // Other errors print as error lines; warnings and plain logs are dropped.
            Application.logMessageReceived += (p_message, _, p_type) =>
            {
                if (p_message.StartsWith("Wwise")) Line($"(sound) {p_message}");
                else if (p_type == LogType.Error) Line($"(error) {p_message}");
            };

            var scene = new RunesScene(SAVE_PATH);
            Title("The scene started");
            // The starting aetts, inventory and statistics are printed once, before any job
            // changes them.
            Aetts(scene);
            Inventory(scene);
            Statistics(scene);

            PlayRunesTablePrompt(scene);
            PlayRunesTable(scene);
            PlayScrolls(scene);
            PlayRuneCrafting(scene);
            PlayEnchanting(scene);
            PlayAettQuestNode(scene, out RuneAettQuestNode heimdallNode);
            PlayManagerCalls(scene);
            heimdallNode.Disable(scene.Player);
            // PlaySaveAndLoad disposes this scene, so it must be the last job run on it.
            PlaySaveAndLoad(scene);
        }

        private static void PlayRunesTablePrompt(RunesScene p_scene)
        {
            Title("The runes table's prompt");
            Step("Look at the runes table");
            // A default RaycastHit is passed because only the target object matters here, not
            // where it was hit.
            p_scene.Interaction.LookAt(p_scene.Table, new RaycastHit());
            Prompt(p_scene);
            Step("Look away");
            p_scene.Interaction.LookAway();
            Prompt(p_scene);
        }

        private static void PlayRunesTable(RunesScene p_scene)
        {
            GameObject panel = p_scene.TablePanel;
            // The names follow the "Rune_{name}" children that TablePanelElements creates, so a
            // rune name that matches no scheme finds no button.
            void ClickRune(string p_rune) => Click(panel, $"Rune_{p_rune}");
            void Confirm() => Click(panel, "Btn_Confirm");

            Title("Attach runes at the runes table");
            Step("Interact with the table");
            // Every station is opened the same way: LookAt picks the target, then Interact uses
            // it.
            p_scene.Interaction.LookAt(p_scene.Table, new RaycastHit());
            p_scene.Interaction.Interact();
            TablePanel(p_scene);

            Step("Mistake: confirm with no rune selected");
            Confirm();
            // The player starts with two Fehu: one from the first aett's set and one extra. An
            // unchanged count of 2 with Fehu still unattached shows the empty confirm did nothing.
            Line($"Fehu attached: {p_scene.Table.HasRune(p_scene.Rune("Fehu"))}; Fehu in inventory: {p_scene.Count("Fehu")}");

            Step("Click Fehu, then confirm");
            ClickRune("Fehu");
            TablePanel(p_scene);
            Confirm();
            TablePanel(p_scene);
            // Table_Fehu is the per-rune child that LoadObjects creates under the runes table; its
            // activeSelf shows whether attaching displayed it.
            Line($"table object Table_Fehu: {(Find(p_scene.RunesTable.gameObject, "Table_Fehu").activeSelf ? "shown" : "hidden")}");
            Statistics(p_scene);

            Step("Click Uruz twice: the second click deselects it");
            ClickRune("Uruz");
            ClickRune("Uruz");
            TablePanel(p_scene);

            Step("Attach the other seven runes of Freyr's Aett: the 8th completes it");
            // Skip(1) leaves Uruz through Wunjo, seven runes the player holds one of each. With
            // Fehu already attached, the last one makes all eight of the first aett.
            foreach (string rune in RunesScene.RuneNames[0].Skip(1))
            {
                ClickRune(rune);
                Confirm();
            }
            TablePanel(p_scene);
            Aetts(p_scene);
            Statistics(p_scene);

            Step("Mistake: Hagalaz, which the player lacks, then confirm");
            // Hagalaz is the first rune of Heimdall's Aett. GiveStartingItems hands out only the
            // first eight runes, so the player holds none.
            ClickRune("Hagalaz");
            Confirm();
            TablePanel(p_scene);
            Line($"Hagalaz attached: {p_scene.Table.HasRune(p_scene.Rune("Hagalaz"))}");

            Step("Exit button");
            Click(panel, "Btn_Exit");
            TablePanel(p_scene);

            Step("Use the table again, then press the close key");
            p_scene.Interaction.Interact();
            // The alpha is read right after reopening, before the close key is pressed.
            Line($"panel alpha {panel.GetComponent<CanvasGroup>().alpha}");
            p_scene.Input.PressClosePanel();
            TablePanel(p_scene);
            Line($"the table can be used again: {p_scene.Table.CanBeSelected}");
            p_scene.Interaction.LookAway();
        }

        /// <summary>
        /// Held uses First, so this throws if no item of that name is in the inventory. The cast
        /// also assumes the item is a ScrollItem.
        /// </summary>
        private static void UseScroll(RunesScene p_scene, string p_scroll)
        {
            var scroll = (ScrollItem)p_scene.Held(p_scroll);
            string rune = scroll.UsableData is ScrollData data ? data.UnlockRune.name : "";
            bool used = scroll.Use(p_scene.Player);
            // One line reports the result of Use, whether the rune is now unlocked, whether its
            // Shelf_ object on the crafting bench is shown, and how many of that scroll remain.
            Line($"{p_scroll}: Use returned {used}; {rune} unlocked: {p_scene.RunesManager.IsRuneUnlocked(p_scene.Rune(rune))}; " +
                 $"shelf object: {(Find(p_scene.CraftingBench.gameObject, $"Shelf_{rune}").activeSelf ? "shown" : "hidden")}; scrolls left: {p_scene.Count(p_scroll)}");
        }

        private static void PlayScrolls(RunesScene p_scene)
        {
            Title("Scrolls unlock runes");
            Step("Read the Scroll of Fehu and the Scroll of Hagalaz");
            UseScroll(p_scene, "Scroll of Fehu");
            UseScroll(p_scene, "Scroll of Hagalaz");
            Step("Mistake: read the second Scroll of Fehu");
            // Two Scrolls of Fehu were given at the start, so one remains after the first read,
            // but Fehu is already unlocked.
            UseScroll(p_scene, "Scroll of Fehu");
        }

        /// <summary>
        /// After the click, frames are advanced one at a time while the bench is processing, with
        /// the panel's alpha printed each frame. If the click starts nothing, the loop body never
        /// runs and only the inventory prints.
        /// </summary>
        private static void Craft(RunesScene p_scene)
        {
            Click(p_scene.CraftingPanel, "Btn_Craft");
            Line($"panel alpha {p_scene.CraftingPanel.GetComponent<CanvasGroup>().alpha}, processing: {p_scene.Bench.IsProcessing}");
            for (int frame = 1; p_scene.Bench.IsProcessing; frame++)
            {
                Frames(1);
                Line($"frame {frame}: panel alpha {p_scene.CraftingPanel.GetComponent<CanvasGroup>().alpha}, processing: {p_scene.Bench.IsProcessing}");
            }
            Inventory(p_scene);
        }

        private static void PlayRuneCrafting(RunesScene p_scene)
        {
            GameObject panel = p_scene.CraftingPanel;
            Title("Rune crafting");
            Step("Interact with the bench");
            p_scene.Interaction.LookAt(p_scene.Bench, new RaycastHit());
            p_scene.Interaction.Interact();
            CraftingPanel(p_scene);

            Step("Click Uruz, which no scroll unlocked: nothing happens");
            // Only the Fehu and Hagalaz scrolls have been read, so Uruz is still locked on the
            // bench.
            Click(panel, "Rune_Uruz");
            Line($"tooltip: {(Find(panel, "Tooltip").activeSelf ? "shown" : "hidden")}");

            Step("Mistake: click Hagalaz, whose Iron Ingot is missing, and craft");
            // Hagalaz has index 8 in Runes, so its recipe adds one Iron Ingot to one Ash Wood and
            // one Bone. The player holds no Iron Ingot.
            Click(panel, "Rune_Hagalaz");
            CraftingPanel(p_scene);
            Click(panel, "Btn_Craft");
            Line($"processing: {p_scene.Bench.IsProcessing}");
            Inventory(p_scene);

            Step("Gather an Iron Ingot, click Hagalaz again and craft");
            p_scene.Give("Iron Ingot", 1);
            Click(panel, "Rune_Hagalaz");
            CraftingPanel(p_scene);
            Craft(p_scene);

            Step("Click Fehu and craft");
            // Fehu's recipe needs one Ash Wood and one Bone. The starting stock is three and two,
            // enough for both this craft and the Hagalaz craft.
            Click(panel, "Rune_Fehu");
            CraftingPanel(p_scene);
            Craft(p_scene);

            Step("Exit button");
            Click(panel, "Btn_Exit");
            CraftingPanel(p_scene);
            p_scene.Interaction.LookAway();
        }

        private static void PlayEnchanting(RunesScene p_scene)
        {
            GameObject panel = p_scene.EnchantingPanel;
            Title("Enchanting");
            Step("Interact with the enchanting table");
            p_scene.Interaction.LookAt(p_scene.Enchanting, new RaycastHit());
            p_scene.Interaction.Interact();
            EnchantingPanel(p_scene);

            Step("Weapons tab, then Tools tab");
            // Index 1 is treated as the Weapons tab and index 0 as Tools, matching the Tools then
            // Weapons order of the categories groups in RunesScene.
            Click(Find<ElleLia.Core.UI.Data.UiElement>(panel, "Tabs").RuntimeElements[1]);
            EnchantingPanel(p_scene);
            Click(Find<ElleLia.Core.UI.Data.UiElement>(panel, "Tabs").RuntimeElements[0]);

            Step("Sort by value, then by name");
            Click(panel, "Btn_Value");
            EnchantingPanel(p_scene);
            Click(panel, "Btn_Name");
            EnchantingPanel(p_scene);

            Step("Click Hagalaz among the runes, then Fehu; enchant the Iron Axe with Fehu");
            var runes = Find<ElleLia.Core.UI.Data.UiElement>(panel, "Runes").RuntimeElements;
            // The indices follow the order of Runes: 8 is Hagalaz and 0 is Fehu, so Hagalaz is
            // selected first and then replaced by Fehu before enchanting.
            Click(runes[8]);
            Click(runes[0]);
            Click(Find(panel, "Buttons"), "Btn_Enchant");
            // One frame is advanced before the panel and inventory are printed.
            Frames(1);
            EnchantingPanel(p_scene);
            Inventory(p_scene);

            Step("Mistake: enchant the Iron Axe again, with Hagalaz");
            Click(runes[8]);
            Click(Find(panel, "Buttons"), "Btn_Enchant");
            Frames(1);
            var axe = (IUpgradeableItem)p_scene.Held("Iron Axe");
            // The upgrade count and the Hagalaz count show whether the second enchant was applied
            // and whether it used up the rune.
            Line($"Iron Axe upgrades: {axe.UpgradesController.Upgrades.Count}; Hagalaz in inventory: {p_scene.Count("Hagalaz")}");

            Step("Equip the Iron Axe: its upgrade activates on the player, then deactivates");
            Statistics(p_scene);
            // The upgrade is activated directly, in place of equipping. Fehu's tool effect is
            // configured as Attack +5% (5 + 5 × (0 % 4)), on a base Attack of 10.
            axe.UpgradesController.Upgrades[0].Activate(p_scene.Player);
            Statistics(p_scene);
            axe.UpgradesController.Upgrades[0].Deactivate(p_scene.Player);
            Statistics(p_scene);

            Step("Close key");
            p_scene.Input.PressClosePanel();
            Line($"panel alpha {panel.GetComponent<CanvasGroup>().alpha}, HUD alpha {p_scene.HudPanel.GetComponent<CanvasGroup>().alpha}");
            p_scene.Interaction.LookAway();
        }

        /// <summary>
        /// Initialize comes before Enable. The two handlers print every update and process the node
        /// raises, and the description's {0} is left for the node to fill.
        /// </summary>
        private static RuneAettQuestNode QuestNode(RunesScene p_scene, int p_aett)
        {
            var node = Asset<RuneAettQuestNode>($"Quest_{p_scene.Aetts[p_aett].name}", ("_aettScheme", p_scene.Aetts[p_aett]),
                ("_description", new LocalizedString("Complete {0} at the runes table")));
            node.OnUpdate += x => Line($"quest node \"{x.Text}\": update");
            node.OnProcess += x => Line($"quest node \"{x.Text}\": process");
            node.Initialize(p_scene.Player);
            node.Enable(p_scene.Player);
            return node;
        }

        private static void PlayAettQuestNode(RunesScene p_scene, out RuneAettQuestNode p_heimdallNode)
        {
            Title("Aett quest node");
            Step("Enable a node on Freyr's Aett, which is complete");
            // Freyr's Aett was completed at the table, so this node is disabled right after it is
            // enabled and prints whatever it reported.
            QuestNode(p_scene, 0).Disable(p_scene.Player);
            Step("Enable a node on Heimdall's Aett, which is not: nothing yet");
            // This node stays enabled after this job; Main disables it only after
            // PlayManagerCalls, so its handlers still print while Heimdall's Aett is filled there.
            p_heimdallNode = QuestNode(p_scene, 1);
            Line($"text: \"{p_heimdallNode.Text}\"");
        }

        private static void PlayManagerCalls(RunesScene p_scene)
        {
            Title("The runes manager's and the table's calls");
            Step("FillAett(1): Heimdall's Aett completes");
            p_scene.RunesManager.FillAett(1);
            Aetts(p_scene);
            Statistics(p_scene);

            Step("A handler of OnGetRunesValueModifier adds 0.5; read the Scroll of Uruz and craft Uruz");
            // The handler stays subscribed for the rest of the scene, so any later value read
            // includes the extra 0.5.
            p_scene.RunesManager.OnGetRunesValueModifier += () => 0.5f;
            Line($"GetRunesValueModifier: {p_scene.RunesManager.GetRunesValueModifier()}");
            p_scene.Give("Scroll of Uruz", 1);
            UseScroll(p_scene, "Scroll of Uruz");
            // Uruz has index 1, so its recipe needs 1 + 1 % 2 = 2 Ash Wood and 1 Bone; these gifts
            // supply exactly that.
            p_scene.Give("Ash Wood", 2);
            p_scene.Give("Bone", 1);
            p_scene.Interaction.LookAt(p_scene.Bench, new RaycastHit());
            p_scene.Interaction.Interact();
            Click(p_scene.CraftingPanel, "Rune_Uruz");
            Craft(p_scene);
            Item uruz = p_scene.Held("Uruz");
            // The crafted value is printed next to the data value, which RunesScene sets to 10 for
            // every rune, so any difference shows the modifier.
            Line($"crafted Uruz value: {uruz.GetValue()} (data value {uruz.Data.Value})");
            p_scene.Input.PressClosePanel();

            Step("LockRune(Uruz): its shelf object hides and the bench locks it");
            Line($"LockRune: {p_scene.RunesManager.LockRune(p_scene.Rune("Uruz"))}; shelf object: {(Find(p_scene.CraftingBench.gameObject, "Shelf_Uruz").activeSelf ? "shown" : "hidden")}");
            p_scene.Interaction.Interact();
            CraftingPanel(p_scene);
            p_scene.Input.PressClosePanel();
            p_scene.Interaction.LookAway();

            Step("The table's RemoveRune(Fehu): Freyr's Aett is no longer complete");
            // Removal goes through the table's own call, not the UI, and the Table_Fehu object is
            // checked afterwards.
            Line($"RemoveRune: {p_scene.Table.RemoveRune(p_scene.Rune("Fehu"))}; HasRune(Fehu): {p_scene.Table.HasRune(p_scene.Rune("Fehu"))}; " +
                 $"table object Table_Fehu: {(Find(p_scene.RunesTable.gameObject, "Table_Fehu").activeSelf ? "shown" : "hidden")}");
            Aetts(p_scene);
            Statistics(p_scene);

            Step("The table's AddRune(Fehu) completes it again");
            Line($"AddRune: {p_scene.Table.AddRune(p_scene.Rune("Fehu"))}; HasRune(Fehu): {p_scene.Table.HasRune(p_scene.Rune("Fehu"))}; " +
                 $"the table's Aetts: {string.Join(", ", p_scene.Table.Aetts.Select(x => x.Scheme.Name))}");
            Aetts(p_scene);
            Statistics(p_scene);
        }

        private static void PlaySaveAndLoad(RunesScene p_scene)
        {
            Title("Save and load");
            Step($"Save to {SAVE_PATH}");
            p_scene.Save.Save();
            p_scene.Dispose();

            Step("Start a new scene and load the file");
            var scene = new RunesScene(SAVE_PATH);
            scene.Save.Load();
            // IsRuneUnlocked is passed as a method group, so only the runes the loaded save marks
            // unlocked are listed.
            Line($"unlocked runes: {string.Join(", ", scene.Runes.Where(scene.RunesManager.IsRuneUnlocked).Select(x => x.name))}");
            Aetts(scene);
            // GetComponentsInChildren returns the root's own Transform first, which Skip(1) drops.
            // By default it skips inactive objects, so only the shown Table_ objects are listed.
            Line($"table objects shown: {string.Join(", ", scene.RunesTable.GetComponentsInChildren<Transform>().Skip(1).Select(x => x.name))}");
            Inventory(scene);
            Statistics(scene);

            var axe = (IUpgradeableItem)scene.Held("Iron Axe");
            var upgrade = axe.UpgradesController.GetUpgrade<RuneItemUpgrade>();
            // The rune is matched by comparing its ElementID with the upgrade's stored RuneId;
            // First throws if no rune has that ID.
            Line($"Iron Axe: enchanted with {scene.Runes.First(x => x.ElementID == upgrade.RuneId).name}");
            upgrade.Activate(scene.Player);
            Statistics(scene);
            upgrade.Deactivate(scene.Player);
            scene.Dispose();
        }
    }
}
