/*
 * Tests rune crafting in a test scene: reading a scroll unlocks a rune, the bench panel lists
 * runes with their materials, and a craft order swaps materials for the rune some frames later.
 * Each test drives the scene through the Host helpers (read a scroll, use an object, click a named
 * element, step frames). It then checks inventory counts, CanvasGroup alphas and text fields.
 */
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Production.Workbench.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Host;

namespace Tests
{
    public class CraftingTests : SceneTest
    {
        [Fact]
        public void Reading_a_scroll_unlocks_its_rune_once()
        {
            var sounds = new List<string>();
            Application.LogCallback log = (p_message, _, _) => sounds.Add(p_message);
            Application.logMessageReceived += log;
            try
            {
                Assert.True(ReadScroll("Fehu"));
            }
            finally
            {
                // logMessageReceived is a static event that outlives the test, so the handler is
                // removed even if ReadScroll throws.
                Application.logMessageReceived -= log;
            }

            Assert.True(Scene.RunesManager.IsRuneUnlocked(Scene.Rune("Fehu")));
            Assert.Contains("Wwise: posted \"Play_Scroll_Read\" on \"Player\"", sounds);
            Assert.Equal(1, Scene.Count("Scroll of Fehu"));
            Assert.True(Find(Scene.CraftingBench.gameObject, "Shelf_Fehu").activeSelf);

            // Reading the scroll of a rune that is already unlocked reports false.
            Assert.False(ReadScroll("Fehu"));

            // a scene without a runes manager keeps the scroll
            new SceneContainer(Scene.Scene.Project).AddObject(Scene.Player);
            // Hagalaz has not been read in this test, so this false result comes from the missing
            // runes manager, not from an earlier unlock.
            Assert.False(ReadScroll("Hagalaz"));
            Assert.Equal(1, Scene.Count("Scroll of Hagalaz"));
        }

        [Fact]
        public void Crafting_a_rune_takes_its_materials_after_the_production_time()
        {
            ReadScroll("Fehu");
            Assert.True(Use(Scene.Bench));
            // No Uruz scroll was read, so its entry in the list shows its Lock child.
            Assert.True(Find(Find(Scene.CraftingPanel, "Rune_Uruz"), "Lock").activeSelf);

            Click(Scene.CraftingPanel, "Rune_Fehu");
            GameObject material = Find(Scene.CraftingPanel, "Material_0");
            // Held over needed: 3 Ash Wood held, 1 needed, which matches the drop from 3 to 2
            // traced below.
            Assert.Equal("3/1", Find<TextMeshProUGUI>(material, "Amount").text);
            Assert.Equal("Ash Wood", Find<TextMeshProUGUI>(material, "Name").text);
            Assert.Equal(1, Alpha(Scene.CraftingPanel, "Btn_Craft_Group"));

            // The panel hides at once on Craft and shows again after two frames. The exchange
            // lands only on the fourth frame: Fehu 2→3, Ash Wood 3→2, Bone 2→1.
            Click(Scene.CraftingPanel, "Btn_Craft");
            Assert.Equal(0, Scene.CraftingPanel.GetComponent<CanvasGroup>().alpha);
            Frames(2);
            Assert.Equal(1, Scene.CraftingPanel.GetComponent<CanvasGroup>().alpha);
            Frames(1);
            Assert.Equal((2, 3, 2), (Scene.Count("Fehu"), Scene.Count("Ash Wood"), Scene.Count("Bone")));
            Frames(1);
            Assert.Equal((3, 2, 1), (Scene.Count("Fehu"), Scene.Count("Ash Wood"), Scene.Count("Bone")));

            // After the close input hides the panel, the bench can still be used again.
            Scene.Input.PressClosePanel();
            Assert.Equal(0, Scene.CraftingPanel.GetComponent<CanvasGroup>().alpha);
            Assert.True(Use(Scene.Bench));
        }

        [Fact]
        public void Crafting_is_refused_when_materials_are_short()
        {
            ReadScroll("Hagalaz");
            Use(Scene.Bench);
            Click(Scene.CraftingPanel, "Rune_Hagalaz");

            // A shortfall is refused three ways: the button can't be clicked, its group fades to
            // 0.4, and the bench itself rejects a direct transaction.
            Assert.False(Find<Button>(Scene.CraftingPanel, "Btn_Craft").interactable);
            Assert.Equal(0.4f, Alpha(Scene.CraftingPanel, "Btn_Craft_Group"));
            Assert.False(Scene.Bench.CreateTransaction(new WorkbenchOrder { Scheme = Scene.Bench.GetScheme(Scene.Rune("Hagalaz")) }));
        }
    }
}
