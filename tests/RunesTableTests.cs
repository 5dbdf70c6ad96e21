/*
 * Drives a started Runes scene the way a player would and checks what results. The checks cover
 * the table prompt, attaching runes from the inventory, completing an aett, refused confirms, and
 * closing the panel. Each test starts from the fresh scene that SceneTest builds in its
 * constructor, so attached runes and inventory changes never carry over between tests. Results are
 * read from canvas-group alphas, label texts, active child objects and the Health statistic.
 */
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Rune.Presentation;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Host;

namespace Tests
{
    public class RunesTableTests : SceneTest
    {
        [Fact]
        public void Started_scene_has_the_first_aett_alone_unlocked_and_the_three_rune_panels()
        {
            // The three aetts begin with only the first one unlocked.
            Assert.Equal(new[] { false, true, true }, Scene.RunesManager.Aetts.Select(x => x.IsLocked));
            var ui = Scene.Scene.GetElement<IUiSceneManager>();
            Assert.NotNull(ui.GetPanel<RunesTableUIController>());
            Assert.NotNull(ui.GetPanel<RunesCraftingUIController>());
            Assert.NotNull(ui.GetPanel<EnchantingUIController>());
        }

        [Fact]
        public void Looking_at_the_table_shows_its_prompt_until_looking_away()
        {
            // A default RaycastHit is passed, so the prompt here depends only on which object is
            // looked at.
            Scene.Interaction.LookAt(Scene.Table, new RaycastHit());
            Assert.Equal(1, Scene.PromptPanel.GetComponent<CanvasGroup>().alpha);
            // Each child name is paired by position with its expected text, so the order of the
            // two arrays must match.
            Assert.Equal(new[] { "Runes Table", "[E]", "Attach runes" },
                new[] { "Object Name", "Input Text", "Action Text" }.Select(x => Find<TextMeshProUGUI>(Scene.PromptPanel, x).text));

            Scene.Interaction.LookAway();
            Assert.Equal(0, Scene.PromptPanel.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void Confirming_a_selected_rune_attaches_it_from_the_inventory()
        {
            // Use returns the result of Interact, so true means the table opened. The HUD is
            // hidden while the panel shows.
            Assert.True(Use(Scene.Table));
            Assert.Equal(0, Scene.HudPanel.GetComponent<CanvasGroup>().alpha);
            // The label shows the rune name and the held count. Fehu starts at 2 and falls to 1
            // once one is attached.
            Assert.Equal("Fehu (2)", Find<TextMeshProUGUI>(Find(Scene.TablePanel, "Rune_Fehu"), "Label").text);

            Click(Scene.TablePanel, "Rune_Fehu");
            Assert.Equal("+2% Health", Find<TextMeshProUGUI>(Scene.TablePanel, "Rune_Desc").text);
            // The confirm group is fully opaque only when a held rune is selected. When the player
            // lacks the rune it drops to 0.4, as the refused-confirm test shows.
            Assert.Equal(1, Alpha(Scene.TablePanel, "Btn_Confirm_Group"));
            Click(Scene.TablePanel, "Btn_Confirm");

            Assert.Equal(1, Scene.Count("Fehu"));
            Assert.True(Find(Scene.RunesTable.gameObject, "Table_Fehu").activeSelf);
            Assert.True(Find(Find(Scene.TablePanel, "Rune_Fehu"), "Filled").activeSelf);
            // Fehu's +2% takes Health to 102, compared to three decimal places.
            Assert.Equal(102, Scene.Statistic(RunesScene.Health), 3);
        }

        [Fact]
        public void Completing_an_aett_activates_its_effects_and_unlocks_the_next_one()
        {
            Use(Scene.Table);
            // Attaches every rune of the first aett in RuneNames order. Each Attach is a select
            // click followed by a confirm click.
            foreach (string rune in RunesScene.RuneNames[0]) Attach(rune);

            Assert.True(Scene.RunesManager.Aetts[0].IsCompleted);
            Assert.False(Scene.RunesManager.Aetts[1].IsLocked);
            // With the aett complete, its +10% Health bonus adds to the per-rune bonuses.
            Assert.Equal(116, Scene.Statistic(RunesScene.Health), 3);
            GameObject label = Find(Scene.TablePanel, "Label_0");
            Assert.Equal("+10% Health", Find<TextMeshProUGUI>(Find(label, "Player_Bonus"), "Text").text);
            Assert.Equal(1, Alpha(label, "Player_Bonus"));
            // Hagalaz belongs to the now unlocked second aett, so its lock icon goes away and its
            // button becomes clickable.
            Assert.False(Find(Find(Scene.TablePanel, "Rune_Hagalaz"), "Lock").activeSelf);
            Assert.True(Find<Button>(Scene.TablePanel, "Rune_Hagalaz").interactable);
        }

        [Fact]
        public void A_complete_aett_shows_its_label_when_the_table_is_used_again()
        {
            Use(Scene.Table);
            foreach (string rune in RunesScene.RuneNames[0]) Attach(rune);
            // Exiting and using the table again checks that the labels are rebuilt from the
            // completed state when the panel reopens. The settlement bonus is included.
            Click(Scene.TablePanel, "Btn_Exit");

            Use(Scene.Table);
            GameObject label = Find(Scene.TablePanel, "Label_0");
            Assert.Equal(1, Alpha(label, "Player_Bonus"));
            Assert.Equal(1, Alpha(label, "Settlement_Bonus"));
            Assert.Equal("+10% Carry Weight (settlement)", Find<TextMeshProUGUI>(Find(label, "Settlement_Bonus"), "Text").text);
        }

        [Fact]
        public void Confirm_is_refused_with_no_rune_selected_or_a_rune_the_player_lacks()
        {
            Use(Scene.Table);
            // Confirm with nothing selected adds no rune to the first aett.
            Click(Scene.TablePanel, "Btn_Confirm");
            Assert.False(Scene.RunesManager.Aetts[0].GetAddedRunesIDs().Any());

            // Removes one Uruz, which leaves the player without any, as the refusals below show.
            Scene.Inventory.Remove(new UlongID(Scene.Rune("Uruz").ElementID.Value, 0), amount: 1);
            Attach("Uruz");
            Assert.Equal(0.4f, Alpha(Scene.TablePanel, "Btn_Confirm_Group"));
            Assert.False(Find<Button>(Scene.TablePanel, "Btn_Confirm").interactable);
            Assert.False(Scene.Table.HasRune(Scene.Rune("Uruz")));

            // A second click on the already selected Uruz clears the selection and hides the rune
            // info.
            Click(Scene.TablePanel, "Rune_Uruz");
            Assert.False(Find(Find(Scene.TablePanel, "Rune_Uruz"), "Selection").activeSelf);
            Assert.False(Find(Scene.TablePanel, "Rune_Info").activeSelf);
        }

        [Fact]
        public void Exit_button_and_close_key_end_the_interaction()
        {
            Use(Scene.Table);
            Click(Scene.TablePanel, "Btn_Exit");
            Assert.Equal(0, Scene.TablePanel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(1, Scene.HudPanel.GetComponent<CanvasGroup>().alpha);
            // Closing the panel brings the HUD back and locks the cursor again.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            // The player is still looking at the table, so Interact reopens it and frees the
            // cursor.
            Assert.True(Scene.Interaction.Interact());
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Scene.Input.PressClosePanel();
            Assert.Equal(0, Scene.TablePanel.GetComponent<CanvasGroup>().alpha);
            // The close key ends the interaction cleanly, so the table can be used again right
            // away.
            Assert.True(Scene.Interaction.Interact());
        }
    }
}
