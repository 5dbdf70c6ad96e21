// The host's part: loads the Runes scene as Unity would. The assets (made here in place of the project's asset
// files; icons and models are blank placeholders), the player, the runes table, the enchanting table and the rune
// crafting bench with the project's installers, RunesSceneInstaller through Zenject, and the UI panels with the
// project's panel schemes.
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Production.Workbench.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using ElleLia.VF.Rune.Presentation;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.UI.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zenject;
using static Example.Host;
using Event = AK.Wwise.Event;

namespace Example
{
    /// <summary>
    /// The player's prefab installer: inventory, statistics, interaction and work station user.
    /// </summary>
    public class PlayerInstaller : ObjectContainerInstaller
    {
        /// <summary>
        /// LoadObjects assigns this reference with the "player-inventory" guid when it adds the
        /// installer.
        /// </summary>
        [SerializeField] private SaveContainerElementRefSO _inventorySave;

        /// <summary>
        /// Each manager registers itself in the container. The player starts with base statistics
        /// of Health 100, Stamina 100, Carry Weight 50 and Attack 10.
        /// </summary>
        public override void Install()
        {
            new InventoryObjectManager(Container, _inventorySave);
            new StatisticsObjectManager(Container, new Statistic(RunesScene.Health, 100), new Statistic(RunesScene.Stamina, 100),
                new Statistic(RunesScene.CarryWeight, 50), new Statistic(RunesScene.Attack, 10));
            new InteractionPlayerManager(Container);
            new WorkStationUserPlayerManager(Container, 2f);
        }
    }

    /// <summary>
    /// The constructor's order matters: assets and databases must exist before the scene container
    /// takes the project, scene managers before the runes installer, and objects and panels before
    /// Start. Starting items are given only after Start.
    /// </summary>
    public class RunesScene : IDisposable
    {
        /// <summary>
        /// Index a of AettNames, of RuneNames and of Aetts all refer to the same aett.
        /// </summary>
        public static readonly string[] AettNames = { "Freyr's Aett", "Heimdall's Aett", "Tyr's Aett" };
        /// <summary>
        /// The 24 names are flattened row by row into Runes, so the flat index k runs from Fehu = 0
        /// to Othala = 23. The table effects, tool effects and recipes all derive their values from
        /// that k.
        /// </summary>
        public static readonly string[][] RuneNames =
        {
            new[] { "Fehu", "Uruz", "Thurisaz", "Ansuz", "Raidho", "Kenaz", "Gebo", "Wunjo" },
            new[] { "Hagalaz", "Naudiz", "Isa", "Jera", "Eihwaz", "Perthro", "Algiz", "Sowilo" },
            new[] { "Tiwaz", "Berkano", "Ehwaz", "Mannaz", "Laguz", "Ingwaz", "Dagaz", "Othala" }
        };
        /// <summary>
        /// This array is read with the same flat index k as the runes, so it must keep 24 entries
        /// in the same order.
        /// </summary>
        private static readonly string[] s_meanings =
        {
            "wealth", "strength", "the giant", "the god", "the journey", "the torch", "the gift", "joy",
            "hail", "need", "ice", "the year", "the yew", "the lot", "the elk", "the sun",
            "Tyr", "the birch", "the horse", "man", "water", "Ing", "day", "heritage"
        };

        /// <summary>
        /// These IDs are shared by the player's statistics in PlayerInstaller, the rune effects and
        /// the equipment's Attack modifier, so all three must use the same values.
        /// </summary>
        public static readonly UlongID Health = new(1), Stamina = new(2), CarryWeight = new(3), Attack = new(196634);
        /// <summary>
        /// Table effects cycle through these three by k % 3: Fehu goes to Health, Uruz to Stamina,
        /// Thurisaz to Carry Weight, then Ansuz to Health again.
        /// </summary>
        private static readonly (UlongID Id, string Name)[] s_tableStatistics = { (Health, "Health"), (Stamina, "Stamina"), (CarryWeight, "Carry Weight") };

        /// <summary>
        /// Every object made through Root is collected here so that Dispose can destroy it.
        /// </summary>
        private readonly List<GameObject> _roots = new();
        /// <summary>
        /// Both fields are filled in LoadAssets and read later, in LoadObjects and LoadPanels.
        /// </summary>
        private ItemsSceneConfigSO _itemsSceneConfig;
        private ItemCategorySO[] _enchantingCategories;

        // assets: -----------------------------------------------------------------------------------------------------
        public RunesAettSchemeSO[] Aetts { get; private set; }
        public RuneSchemeSO[] Runes { get; private set; }
        public Dictionary<string, ItemSchemeSO> Items { get; } = new();
        public InteractionsDatabaseSO Interactions { get; private set; }

        // scene: ------------------------------------------------------------------------------------------------------
        public SceneContainer Scene { get; }
        public ObjectContainer Player { get; private set; }
        public ObjectContainer RunesTable { get; private set; }
        public ObjectContainer EnchantingTable { get; private set; }
        public ObjectContainer CraftingBench { get; private set; }
        public GameObject HudPanel { get; private set; }
        public GameObject PromptPanel { get; private set; }
        public GameObject TablePanel { get; private set; }
        public GameObject CraftingPanel { get; private set; }
        public GameObject EnchantingPanel { get; private set; }

        /// <summary>
        /// These properties look the element up again on each access, so they work only once the
        /// constructor has built the containers.
        /// </summary>
        public IRunesSceneManager RunesManager => Scene.GetElement<IRunesSceneManager>(true);
        public InputSceneManager Input => Scene.GetElement<InputSceneManager>(true);
        public ISaveSceneManager Save => Scene.GetElement<ISaveSceneManager>(true);
        public IInventoryObjectManager Inventory => Player.GetElement<IInventoryObjectManager>(true);
        public IInteractionPlayerManager Interaction => Player.GetElement<IInteractionPlayerManager>(true);
        public IRunesTableObjectManager Table => RunesTable.GetElement<IRunesTableObjectManager>(true);
        public EnchantingStageManager Enchanting => EnchantingTable.GetElement<EnchantingStageManager>(true);
        public RunesCraftingStageManager Bench => CraftingBench.GetElement<RunesCraftingStageManager>(true);

        public RunesScene(string p_savePath)
        {
            var project = new ProjectContainer();
            LoadAssets(project);
            Scene = new SceneContainer(project);

            // The camera is tagged MainCamera so Camera.main can find it.
            Component<Camera>(Root("Main Camera")).gameObject.tag = "MainCamera";
            new InputSceneManager(Scene);
            new SceneAudioManager(Scene);
            // The "Interact" input name here matches the _input of every interaction definition
            // made in LoadAssets.
            new InteractionSceneManager(Scene, new Dictionary<string, string> { ["Interact"] = "E" });
            new SaveSceneManager(Scene, p_savePath);
            new WorkStationsSceneManager(Scene);

            // The runes installer gets its own save reference, with the guid "runes", separate
            // from the player's inventory save.
            var runesInstaller = Asset<RunesSceneInstaller>("Runes_Scene_Installer", ("_saveReference", Asset<SaveContainerElementRefSO>("Runes_Save", ("_guid", "runes"))));
            runesInstaller.Container = new DiContainer(Scene);
            runesInstaller.InstallBindings();

            LoadObjects(project);
            LoadPanels();
            Scene.Start();
            GiveStartingItems();
        }

        public float Statistic(UlongID p_id) => Player.GetElement<IStatisticsObjectManager>(true).GetStatistic(p_id, true).Value;

        public RuneSchemeSO Rune(string p_name) => Runes.First(x => x.name == p_name);

        /// <summary>
        /// Each call creates a new item instance and adds p_amount of it. An unknown name throws
        /// KeyNotFoundException from Items.
        /// </summary>
        public Item Give(string p_item, int p_amount)
        {
            Item item = Items[p_item].CreateEntityInstance(Scene, 0, "", true);
            Inventory.Add(item, p_amount);
            return item;
        }

        public int Count(string p_item) => Inventory.GetItemAmount(Items[p_item]);

        /// <summary>
        /// The item of that name in the player's inventory.
        /// </summary>
        public Item Held(string p_item) => Inventory.ItemStacksLookup.Values.SelectMany(x => x.Values).First(x => x.Item.Name == p_item).Item;

        /// <summary>
        /// The scene container is disposed before the root objects are destroyed.
        /// </summary>
        public void Dispose()
        {
            Scene.Dispose();
            foreach (GameObject root in _roots) UnityEngine.Object.Destroy(root);
        }

        private GameObject Root(string p_name)
        {
            GameObject root = Object(p_name);
            _roots.Add(root);
            return root;
        }

        private static LocalizedString L(string p_text) => new(p_text);

        private static Sprite Icon(string p_name) => new() { name = $"{p_name}_Icon" };

        /// <summary>
        /// The fields every item shares (icon, name, description, category, weight and value) are
        /// set first, then the type-specific pairs in p_fields.
        /// </summary>
        private static T Data<T>(T p_data, string p_name, string p_description, ItemCategorySO p_category, float p_weight, float p_value,
            params (string, object)[] p_fields) where T : ItemData =>
            Set(Set(p_data, ("_icon", Icon(p_name)), ("_name", L(p_name)), ("_description", L(p_description)), ("_category", p_category),
                ("_weight", p_weight), ("_value", p_value)), p_fields);

        /// <summary>
        /// The doubled braces in the interpolated string leave a literal {0}, so for Health the
        /// description reads "+{0}% Health".
        /// </summary>
        private static RuneStatisticEffectSO Effect(string p_name, UlongID p_statistic, string p_statisticName, float p_percentage) =>
            Asset<RuneStatisticEffectSO>(p_name, ("_description", L($"+{{0}}% {p_statisticName}")), ("_percentageModifier", p_percentage),
                ("_statisticReference", Set(new InspectorStatisticReference(), ("_referenceID", p_statistic.Value))));

        private static InspectorItem Material(ItemSchemeSO p_scheme, int p_amount) =>
            Set(new InspectorItem(), ("_itemReference", Set(new ItemReference(), ("_itemScheme", p_scheme), ("_amount", p_amount))));

        private void LoadAssets(ProjectContainer p_project)
        {
            ItemCategorySO Category(string p_name) => Asset<ItemCategorySO>(p_name, ("_name", L(p_name)));
            ItemCategorySO rune = Category("Rune"), scroll = Category("Scroll"), material = Category("Material"),
                tool = Category("Tool"), weapon = Category("Weapon");

            // runes with their effects:
            Runes = RuneNames.SelectMany(x => x).Select((name, k) => Asset<RuneSchemeSO>(name, ("_elementID", new UintID(0x100u + (uint)k)),
                ("_data", Data(new RuneData(), name, $"The rune of {s_meanings[k]}.", rune, 0.1f, 10f)))).ToArray();
            // Effects group IDs start at 0x400 + k. The table percentage is 2 + k % 3 (Fehu 2,
            // Uruz 3, Thurisaz 4). The tool Attack percentage is 5 + 5 × (k % 4), which cycles 5,
            // 10, 15, 20.
            var effects = Runes.Select((scheme, k) => Asset<RuneEffectsGroupSO>($"{scheme.name}_Effects", ("_elementID", new UintID(0x400u + (uint)k)),
                ("_runeScheme", scheme),
                ("_tableEffect", Effect($"{scheme.name}_Table", s_tableStatistics[k % 3].Id, s_tableStatistics[k % 3].Name, 2 + k % 3)),
                ("_toolEffect", Effect($"{scheme.name}_Tool", Attack, "Attack", 5 + 5 * (k % 4))))).ToArray();

            // aetts, each unlocking the next:
            Aetts = new RunesAettSchemeSO[3];
            // The loop counts down so that Aetts[a + 1] already exists when aett a names it as the
            // aett it unlocks. Tyr's Aett, a = 2, unlocks nothing. Per aett, the green channel is
            // 0.8, 0.6, 0.4, and the Health and settlement bonuses are 10, 20, 30.
            for (int a = 2; a >= 0; a--)
            {
                Aetts[a] = Asset<RunesAettSchemeSO>(AettNames[a], ("_elementID", new UintID(0x200u + (uint)a)), ("_name", L(AettNames[a])),
                    ("_icon", Icon(AettNames[a])), ("_color", new Color(1f, 0.8f - 0.2f * a, 0.4f)), ("_unlockAett", a < 2 ? Aetts[a + 1] : null),
                    ("_runes", Runes.Skip(8 * a).Take(8).ToArray()), ("_index", a),
                    ("_individualEffect", Effect($"{AettNames[a]}_Individual", Health, "Health", 10 * (a + 1))),
                    ("_socialEffect", Effect($"{AettNames[a]}_Social", CarryWeight, "Carry Weight (settlement)", 10 * (a + 1))));
            }

            // other items:
            foreach (RuneSchemeSO scheme in Runes) Items[scheme.name] = scheme;
            // One counter runs across the loops below: the scrolls take 0x500 to 0x503, the
            // materials 0x504 to 0x506, and the three equipment items 0x507 to 0x509.
            uint id = 0x500;
            // Rune(runeName) searches Runes, so these scrolls must be built after the runes.
            foreach (string runeName in new[] { "Fehu", "Uruz", "Hagalaz", "Naudiz" })
            {
                Items[$"Scroll of {runeName}"] = Asset<ScrollSchemeSO>($"Scroll of {runeName}", ("_elementID", new UintID(id++)),
                    ("_data", Data(new ScrollData(), $"Scroll of {runeName}", $"Teaches the rune {runeName}.", scroll, 0.2f, 25f,
                        ("_useEvent", new Event("Play_Scroll_Read")), ("_unlockRune", Rune(runeName)))));
            }
            foreach (string materialName in new[] { "Ash Wood", "Bone", "Iron Ingot" })
            {
                Items[materialName] = Asset<ResourceSchemeSO>(materialName, ("_elementID", new UintID(id++)),
                    ("_data", Data(new ItemData(), materialName, "A crafting material.", material, 1f, 2f)));
            }
            foreach (var (itemName, category, durability, weight, value, damage) in new[]
                     {
                         ("Iron Axe", tool, 120f, 3.5f, 40f, 12f), ("Steel Pickaxe", tool, 150f, 4f, 35f, 8f),
                         ("Hunting Bow", weapon, 80f, 1.5f, 60f, 15f)
                     })
            {
                // Each equipment item gets a root model with a Mesh child to use as its prefab;
                // being a root, it is destroyed on Dispose.
                GameObject model = Root($"{itemName} Model");
                Object("Mesh", model.transform);
                Items[itemName] = Asset<EquippableItemSchemeSO>(itemName, ("_elementID", new UintID(id++)),
                    ("_data", Data(new EquippableData(), itemName, $"A {category.name.ToLower()}.", category, weight, value,
                        ("_prefab", model), ("_durability", durability),
                        ("_statModifiers", new[] { new StatModifiersReference { StatID = (uint)Attack.Value, Modifiers = new[] { new StatisticModifier(damage, false) } } }))));
            }

            // interaction definitions:
            InteractionDefinitionSO Definition(uint p_id, string p_text) =>
                Asset<InteractionDefinitionSO>(p_text, ("_elementID", new UintID(p_id)), ("_interactionText", L(p_text)), ("_input", "Interact"));
            Interactions = Asset<InteractionsDatabaseSO>("Interactions_Database");
            // StageData later looks these definitions up by the same IDs, 458775 for enchanting
            // and 458776 for crafting, so the two must agree.
            Interactions.Elements = new[] { Definition(458774, "Attach runes"), Definition(458775, "Enchant"), Definition(458776, "Craft runes") };

            var aettsDatabase = Asset<RunesAettsDatabaseSO>("Aetts_Database");
            aettsDatabase.Elements = Aetts;
            var effectsDatabase = Asset<RuneEffectsDatabaseSO>("Rune_Effects_Database");
            effectsDatabase.Elements = effects;
            var itemsDatabase = Asset<ItemsDatabaseSO>("Items_Database");
            itemsDatabase.Elements = Items.Values.ToArray();

            // The databases are added to the project here, before the constructor builds the
            // SceneContainer from it.
            foreach (ScriptableObject database in new ScriptableObject[] { aettsDatabase, effectsDatabase, itemsDatabase, Interactions })
                p_project.Databases.Add(database);

            // The two category groups, Tools then Weapons, are handed to the enchanting panel's
            // scheme through _itemsSceneConfig.
            _itemsSceneConfig = Asset<ItemsSceneConfigSO>("Items_Scene_Config", ("_categoriesGroups", new[]
            {
                Asset<ItemCategoriesGroupSO>("Tools", ("_icon", Icon("Tools")), ("_categories", new[] { tool })),
                Asset<ItemCategoriesGroupSO>("Weapons", ("_icon", Icon("Weapons")), ("_categories", new[] { weapon }))
            }));
            _enchantingCategories = new[] { tool, weapon };
        }

        /// <summary>
        /// The lookup needs Interactions, so this may run only after LoadAssets.
        /// </summary>
        private WorkStationStageData StageData(string p_name, uint p_interaction) =>
            Set(new WorkStationStageData(), ("_name", L(p_name)), ("_interactionDefinition", Interactions.GetElementByID(p_interaction)));

        private void LoadObjects(ProjectContainer p_project)
        {
            // The player is registered on the project as well as added to the scene.
            Player = Component<ObjectContainer>(Root("Player"));
            Component<PlayerInstaller>(Player.gameObject, ("_inventorySave", Asset<SaveContainerElementRefSO>("Inventory_Save", ("_guid", "player-inventory"))));
            p_project.Player = Player;

            RunesTable = Component<ObjectContainer>(Root("Runes Table"));
            // Select is lazy, so the 24 Table_ children are created only when ToList runs in the
            // next statement.
            var runeReferences = Runes.Select(x => new RunesTableObjectData.RuneReference { Rune = x, RuneObject = Object($"Table_{x.name}", RunesTable.transform, false) });
            Component<RunesTableObjectInstaller>(RunesTable.gameObject, ("_data", Set(new RunesTableObjectData(),
                ("_localizedName", L("Runes Table")), ("_runesReferences", runeReferences.ToList()))));

            EnchantingTable = Component<ObjectContainer>(Root("Enchanting Table"));
            Component<EnchantingStageInstaller>(EnchantingTable.gameObject, ("_stageData", StageData("Enchanting Table", 458775)),
                ("_config", Asset<EnchantingStageConfigSO>("Enchanting_Stage_Config", ("_name", L("Enchanting Table")), ("_itemCategories", _enchantingCategories))));

            CraftingBench = Component<ObjectContainer>(Root("Rune Crafting Bench"));
            // Also lazy, and evaluated by schemes.ToArray(). Ash Wood is 1 + k % 2, so 1 for even
            // k and 2 for odd. Bone is always 1, and every rune from Hagalaz on (k ≥ 8) adds one
            // Iron Ingot, so no recipe has more than three materials.
            var schemes = Runes.Select((rune, k) =>
            {
                var materials = new List<InspectorItem> { Material(Items["Ash Wood"], 1 + k % 2), Material(Items["Bone"], 1) };
                if (k >= 8) materials.Add(Material(Items["Iron Ingot"], 1));
                return Asset<WorkStationItemSchemeSO>($"{rune.name}_Recipe", ("_itemScheme", rune), ("_neededMaterials", materials.ToArray()),
                    ("_productionTime", 3f), ("_amount", 1));
            });
            Component<RunesCraftingStageInstaller>(CraftingBench.gameObject, ("_stageData", StageData("Rune Crafting Bench", 458776)),
                ("_config", Asset<WorkbenchStageConfigSO>("Runes_Workbench_Config", ("_schemes", schemes.ToArray()))),
                ("_shelfReferences", Runes.Select(x => new ScrollShelfReference { Scheme = x, GameObject = Object($"Shelf_{x.name}", CraftingBench.transform, false) }).ToArray()));

            // All four containers are added only after every installer component is on them.
            foreach (ObjectContainer container in new[] { Player, RunesTable, EnchantingTable, CraftingBench }) Scene.AddObject(container);
        }

        /// <summary>
        /// The player gets one of each of the first aett's runes plus a second Fehu. There are two
        /// Fehu scrolls, so the repeated read can be shown, one Hagalaz scroll, 3 Ash Wood, 2 Bone
        /// and the three equipment items, but no Iron Ingot and no rune from the later aetts.
        /// </summary>
        private void GiveStartingItems()
        {
            foreach (RuneSchemeSO rune in Runes.Take(8)) Give(rune.name, 1);
            Give("Fehu", 1);
            Give("Scroll of Fehu", 2);
            Give("Scroll of Hagalaz", 1);
            Give("Ash Wood", 3);
            Give("Bone", 2);
            foreach (string item in new[] { "Iron Axe", "Steel Pickaxe", "Hunting Bow" }) Give(item, 1);
        }

        // UI panels: --------------------------------------------------------------------------------------------------
        private static UiElement Element(GameObject p_panel, string p_name, GameObject p_template = null) =>
            Child<UiElement>(p_panel.transform, p_name, ("_template", p_template));

        private static TextMeshProUGUI Text(Transform p_parent, string p_name, string p_text = "") =>
            Child<TextMeshProUGUI>(p_parent, p_name, ("_text", p_text));

        /// <summary>
        /// Each panel is paired with its controller scheme, and its PanelReferences holds the given
        /// elements and a CanvasGroup added to the panel itself.
        /// </summary>
        private (PanelControllerSchemeSO, PanelReferences) Panel(PanelControllerSchemeSO p_scheme, GameObject p_panel, params UiElement[] p_elements) =>
            (p_scheme, Component<PanelReferences>(p_panel, ("_panelElements", p_elements), ("_canvasGroup", Component<CanvasGroup>(p_panel))));

        /// <summary>
        /// All the panel roots and their elements are built before UiSceneManager receives the five
        /// scheme and panel pairs.
        /// </summary>
        private void LoadPanels()
        {
            HudPanel = Root("HUD");
            Text(HudPanel.transform, "Crosshair", "+");
            PromptPanel = Root("Interaction Panel");
            TablePanel = Root("Runes Table Panel");
            CraftingPanel = Root("Runes Crafting Panel");
            EnchantingPanel = Root("Enchanting Panel");

            var prompt = Element(PromptPanel, "Runes Table Prompt");
            foreach (string name in new[] { "Object Name", "Input Text", "Action Text" }) Text(prompt.transform, name);

            new UiSceneManager(Scene,
                Panel(Asset<HUDPanelControllerSchemeSO>("HUD_Controller_Scheme"), HudPanel),
                Panel(Asset<InteractionPanelControllerSchemeSO>("Interaction_Controller_Scheme",
                    ("_subcontrollers", new IInteractionSubcontroller[] { new RunesTableInteractionUiSubcontroller() })), PromptPanel, prompt),
                Panel(Asset<RunesTableUIControllerSchemeSO>("RunesTable_Controller_Scheme", ("_confirmButtonSFX", new Event("Play_Rune_Confirm")),
                    ("_selectButtonSFX", new Event("Play_Rune_Select")), ("_exitButtonSFX", new Event("Play_Panel_Exit")),
                    ("_deselectButtonSFX", new Event("Play_Rune_Deselect"))), TablePanel, TablePanelElements()),
                Panel(Asset<RunesCraftingUIControllerSchemeSO>("RunesCrafting_Controller_Scheme", ("_craftButtonSFX", new Event("Play_Rune_Craft")),
                    ("_selectButtonSFX", new Event("Play_Rune_Select")), ("_exitButtonSFX", new Event("Play_Panel_Exit"))), CraftingPanel, CraftingPanelElements()),
                Panel(Asset<EnchantingUIControllerSchemeSO>("Enchanting_Controller_Scheme", ("_enchantPrefab", EnchantPrefab()),
                    ("_itemsSceneConfig", _itemsSceneConfig)), EnchantingPanel, EnchantingPanelElements()));
        }

        /// <summary>
        /// Child names here, Rune_{name}, Btn_Confirm and Btn_Exit, are the names Program clicks
        /// by, so renaming one breaks the matching click.
        /// </summary>
        private UiElement[] TablePanelElements()
        {
            var header = Element(TablePanel, "Header");
            Text(header.transform, "Title", "Runes Table");

            var aetts = Element(TablePanel, "Aetts");
            foreach (RunesAettSchemeSO aett in Aetts)
            {
                GameObject aettObject = Object($"Aett_{aett.Index}", aetts.transform);
                var runes = aett.Runes.Select(rune =>
                {
                    GameObject runeObject = Object($"Rune_{rune.name}", aettObject.transform);
                    return Component<RunesTableUIRune>(runeObject, ("_scheme", rune), ("_icon", Child<Image>(runeObject.transform, "Icon")),
                        ("_label", Text(runeObject.transform, "Label")), ("_selection", Object("Selection", runeObject.transform, false)),
                        ("_filledSelection", Object("Filled", runeObject.transform, false)), ("_lockObject", Object("Lock", runeObject.transform, false)),
                        ("_button", Component<Button>(runeObject)));
                }).ToArray();
                Component<RunesTableUIAett>(aettObject, ("_aettScheme", aett), ("_runes", runes),
                    ("_lock", Object("Lock", aettObject.transform)), ("_selection", Object("Selection", aettObject.transform)));
            }

            var buttons = Element(TablePanel, "Buttons");
            Child<Button>(buttons.transform, "Btn_Exit");
            // The confirm button sits inside its own CanvasGroup object, Btn_Confirm_Group.
            Child<Button>(Child<CanvasGroup>(buttons.transform, "Btn_Confirm_Group").transform, "Btn_Confirm");

            var labels = Element(TablePanel, "Labels");
            foreach (RunesAettSchemeSO aett in Aetts)
            {
                GameObject label = Object($"Label_{aett.Index}", labels.transform);
                CanvasGroup player = Child<CanvasGroup>(label.transform, "Player_Bonus"), settlement = Child<CanvasGroup>(label.transform, "Settlement_Bonus");
                Component<RunesTableUiAettLabel>(label, ("_aettScheme", aett), ("_playerBonusGroup", player), ("_settlementBonusGroup", settlement),
                    ("_playerBonusText", Text(player.transform, "Text")), ("_settlementBonusText", Text(settlement.transform, "Text")));
            }

            var runeInfo = Element(TablePanel, "Rune_Info");
            Text(runeInfo.transform, "Rune_Name");
            Text(runeInfo.transform, "Rune_Desc");
            Child<Image>(runeInfo.transform, "Rune_Symbol");

            // The elements are returned in the order they were built, which is the order given to
            // the panel's PanelReferences.
            return new[] { header, aetts, buttons, labels, runeInfo };
        }

        private UiElement[] CraftingPanelElements()
        {
            var header = Element(CraftingPanel, "Header");
            Text(header.transform, "Title", "Rune Crafting");

            var aetts = Element(CraftingPanel, "Aetts");
            foreach (RunesAettSchemeSO aett in Aetts)
            {
                GameObject aettObject = Object($"Aett_{aett.Index}", aetts.transform);
                var runes = aett.Runes.Select(rune =>
                {
                    GameObject runeObject = Object($"Rune_{rune.name}", aettObject.transform);
                    return Component<RunesCraftingUiRune>(runeObject, ("_runeScheme", rune),
                        ("_icon", Child<Image>(runeObject.transform, "Icon", ("sprite", rune.Data.Icon))),
                        ("_nonSelectedColor", new Color(0.5f, 0.5f, 0.5f)), ("_lockObject", Object("Lock", runeObject.transform, false)),
                        ("_selection", Object("Selection", runeObject.transform, false)), ("_runeImage", Child<Image>(runeObject.transform, "Rune_Image")));
                }).ToArray();
                Component<RunesCraftingUiAett>(aettObject, ("_aettScheme", aett), ("_nameText", Text(aettObject.transform, "Name", aett.Name)),
                    ("_runes", runes), ("_lockObject", Object("Lock", aettObject.transform, false)));
            }

            var tooltip = Element(CraftingPanel, "Tooltip");
            Image tooltipIcon = Child<Image>(tooltip.transform, "Icon");
            TextMeshProUGUI tooltipName = Text(tooltip.transform, "Name"), tooltipDescription = Text(tooltip.transform, "Description");
            // Three material rows cover the largest recipe, Ash Wood, Bone and Iron Ingot for the
            // runes with k ≥ 8.
            var materials = Enumerable.Range(0, 3).Select(i =>
            {
                GameObject material = Object($"Material_{i}", tooltip.transform);
                return Component<RunesCraftingUiTooltipMaterial>(material, ("_iconImage", Child<Image>(material.transform, "Icon")),
                    ("_amountText", Text(material.transform, "Amount")), ("_nameText", Text(material.transform, "Name")));
            }).ToArray();
            Component<RunesCraftingUiTooltip>(tooltip.gameObject, ("_iconImage", tooltipIcon), ("_nameText", tooltipName),
                ("_descriptionText", tooltipDescription), ("_materials", materials));

            var buttons = Element(CraftingPanel, "Buttons");
            Child<Button>(buttons.transform, "Btn_Exit");
            Child<Button>(Child<CanvasGroup>(buttons.transform, "Btn_Craft_Group").transform, "Btn_Craft");

            return new[] { header, aetts, tooltip, buttons };
        }

        /// <summary>
        /// The enchant prefab is made as a root, so Dispose destroys it along with the panels.
        /// </summary>
        private GameObject EnchantPrefab()
        {
            GameObject prefab = Root("Enchant");
            Component<RuneEnchantingUiEnchant>(prefab, ("_icon", Child<Image>(prefab.transform, "Icon")));
            return prefab;
        }

        private UiElement[] EnchantingPanelElements()
        {
            var header = Element(EnchantingPanel, "Header");
            Text(header.transform, "Title", "Enchanting Table");

            // The tab, item and rune objects are passed as templates to their elements. Program
            // reaches the objects made from them through RuntimeElements, in the Tabs and Runes
            // elements.
            GameObject tab = Root("Tab");
            Component<RuneEnchantingUiTab>(tab, ("_icon", Child<Image>(tab.transform, "Icon")), ("_button", Component<Button>(tab)),
                ("_selection", Object("Selection", tab.transform, false)));
            var tabs = Element(EnchantingPanel, "Tabs", tab);

            var sorting = Element(EnchantingPanel, "Sorting");
            // The buttons are named Btn_{column}; Program clicks Btn_Value and Btn_Name.
            foreach (string column in new[] { "Name", "Enchant", "Type", "Durability", "Weight", "Value" }) Child<Button>(sorting.transform, $"Btn_{column}");

            GameObject item = Root("Item");
            Component<RuneEnchantingUiItem>(item, ("_icon", Child<Image>(item.transform, "Icon")), ("_button", Component<Button>(item)),
                ("_selection", Object("Selection", item.transform, false)), ("_enchants", Object("Enchants", item.transform).transform),
                ("_name", Text(item.transform, "Name")), ("_type", Text(item.transform, "Type")), ("_durability", Text(item.transform, "Durability")),
                ("_weight", Text(item.transform, "Weight")), ("_value", Text(item.transform, "Value")));
            var items = Element(EnchantingPanel, "Items", item);

            var information = Element(EnchantingPanel, "Information");
            Child<Image>(information.transform, "Icon");
            foreach (string name in new[] { "Name", "Description", "Damage", "Durability", "Weight", "Value", "No_Enchants" }) Text(information.transform, name);
            var enchants = Child<HorizontalLayoutGroup>(information.transform, "Enchants");
            Child<Image>(enchants.transform, "Enchants_Icon");
            Text(enchants.transform, "Enchants_Label");

            var render = Element(EnchantingPanel, "Render");
            // An empty Render Holder object sits under the Render element's camera.
            Object("Render Holder", Child<Camera>(render.transform, "Camera").transform);

            GameObject rune = Root("Rune");
            Component<RuneEnchantingUiRune>(rune, ("_icon", Child<Image>(rune.transform, "Icon")), ("_frame", Child<Image>(rune.transform, "Frame")),
                ("_button", Component<Button>(rune)), ("_selection", Object("Selection", rune.transform, false)), ("_lock", Object("Lock", rune.transform, false)));
            var runes = Element(EnchantingPanel, "Runes", rune);

            var runeInformation = Element(EnchantingPanel, "Rune_Information");
            Child<Image>(runeInformation.transform, "Icon");
            Text(runeInformation.transform, "Name");
            Text(runeInformation.transform, "Description");

            var buttons = Element(EnchantingPanel, "Buttons");
            Child<Button>(buttons.transform, "Btn_Enchant");
            Child<Button>(buttons.transform, "Btn_Exit");

            return new[] { header, tabs, sorting, items, information, render, runes, runeInformation, buttons };
        }
    }
}
