using System;
using System.IO;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Rune.Data;
using Example;
using UnityEngine;
using Xunit;
using static Example.Host;

// the engine stand-in's frame loop and camera are static: one scene at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A started Runes scene, as the example loads it, and the player's moves.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp save file, so tests never read each other's saves.
        /// </summary>
        protected readonly string SavePath = Path.Combine(Path.GetTempPath(), $"runes-{Guid.NewGuid()}.save.json");
        protected RunesScene Scene;

        protected SceneTest()
        {
            Scene = new RunesScene(SavePath);
        }

        public void Dispose()
        {
            // The scene is disposed before its save file is deleted.
            Scene.Dispose();
            File.Delete(SavePath);
        }

        protected bool Use(IInteractableObjectManager p_interactable)
        {
            // A default RaycastHit is enough to target the object before interacting.
            Scene.Interaction.LookAt(p_interactable, new RaycastHit());
            return Scene.Interaction.Interact();
        }

        protected bool ReadScroll(string p_rune) =>
            ((ScrollItem)Scene.Held($"Scroll of {p_rune}")).Use(Scene.Player);

        protected void Attach(string p_rune)
        {
            // The rune is selected before confirming.
            Click(Scene.TablePanel, $"Rune_{p_rune}");
            Click(Scene.TablePanel, "Btn_Confirm");
        }

        protected static float Alpha(GameObject p_root, string p_name) => Find<CanvasGroup>(p_root, p_name).alpha;
    }
}
