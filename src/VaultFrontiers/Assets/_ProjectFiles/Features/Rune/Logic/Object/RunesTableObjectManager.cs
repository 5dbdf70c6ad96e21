/*
 * Runs a runes table object. At construction it resolves the scene's runes manager and the rune
 * effects database, and it lets at most one table interaction exist at a time. Adding and removing
 * runes go to the matching aett controller, and each successful add or remove also activates or
 * deactivates the rune's table effect on the project's player. It mirrors rune state onto per-rune
 * GameObjects from the table data by subscribing to every aett's events when built; DisposeElement
 * detaches those handlers.
 */
using System;
using ElleLia.VF.Interaction.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Rune.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    public class RunesTableObjectManager : LogicManager<IObjectContainer>, IRunesTableObjectManager
    {
        public InteractionDefinitionSO InteractionDefinition { get; }

        public event Action OnInteractableUpdate;

        public Transform DetectableTransform => Container.GameObject.transform;

        public string InteractableName => _data.Name;

        public bool CanBeSelected => true;
        public RuneEffectsDatabaseSO EffectsDatabase => _runeEffectsDatabase;
        public AettController[] Aetts => _runesManager.Aetts;

        private readonly RuneEffectsDatabaseSO _runeEffectsDatabase;
        private readonly IRunesSceneManager _runesManager;
        private readonly RunesTableObjectData _data;

        private RunesTableInteraction _interaction;

        public RunesTableObjectManager(IObjectContainer p_container, RunesTableObjectData p_data) : base(p_container)
        {
            _data = p_data;

            var definitionsDatabase = Container.Scene.Project.Databases.GetElement<InteractionsDatabaseSO>(true);
            // Looked up by a fixed element id in the interactions database.
            InteractionDefinition = definitionsDatabase.GetElementByID(458774u, true);

            _runesManager = Container.Scene.GetElement<IRunesSceneManager>(true);
            _runeEffectsDatabase = Container.Scene.Project.Databases.GetElement<RuneEffectsDatabaseSO>(true);

            // Called last because it needs _runesManager and _data set above.
            InitializeRuneVisualization();
        }

        public void DisposeElement()
        {
            DisposeRuneVisualization();
        }

        public void AssignToInteraction()
        {
        }

        public bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction.Logic.Interaction p_interaction)
        {
            p_interaction = null;

            // Only one interaction at a time; a second request fails until FinishInteraction
            // clears the field.
            if (_interaction != null)
            {
                return false;
            }

            _interaction = new RunesTableInteraction(p_instigator, this);
            p_interaction = _interaction;

            return true;
        }

        /// <summary>
        /// Expects an active interaction, because _interaction is dereferenced without a null
        /// check. Clearing it afterwards lets TryCreateInteraction succeed again.
        /// </summary>
        public void FinishInteraction()
        {
            _interaction.FinishInteraction();
            _interaction = null;
        }

        public bool AddRune(RuneSchemeSO p_runeScheme)
        {
            // The aett controller decides whether the rune is added, and the table effect runs
            // only when it reports success. A rune with no effect group or no TableEffect still
            // returns true.
            if (_runesManager.GetAettController(p_runeScheme).AddRune(p_runeScheme))
            {
                var runeEffect = _runeEffectsDatabase.GetElementByRuneId(p_runeScheme.ElementID);
                if (runeEffect != null)
                {
                    var playerContainer = Container.Scene.Project.Player;
                    runeEffect.TableEffect?.Activate(playerContainer);
                }

                return true;
            }

            return false;
        }

        public bool RemoveRune(RuneSchemeSO p_runeScheme)
        {
            // Mirror of AddRune: the table effect is deactivated only after the controller
            // confirms removal.
            if (_runesManager.GetAettController(p_runeScheme).RemoveRune(p_runeScheme))
            {
                var runeEffect = _runeEffectsDatabase.GetElementByRuneId(p_runeScheme.ElementID);
                if (runeEffect != null)
                {
                    var playerContainer = Container.Scene.Project.Player;
                    runeEffect.TableEffect?.Deactivate(playerContainer);
                }

                return true;
            }

            return false;
        }

        public bool HasRune(RuneSchemeSO p_runeScheme)
        {
            // The controller result is used directly, so the scheme is expected to map to an aett
            // controller; the same holds for AddRune and RemoveRune.
            return _runesManager.GetAettController(p_runeScheme).HasRuneAttached(p_runeScheme);
        }

        private void InitializeRuneVisualization()
        {
            foreach (AettController aettController in _runesManager.Aetts)
            {
                aettController.OnRuneAdded += OnRuneAddedHandler;
                aettController.OnRuneRemoved += OnRuneRemovedHandler;
            }

            // Sets each configured rune object to the current state once by calling the handlers
            // directly, so objects match runes already attached when this manager is built.
            foreach (RunesTableObjectData.RuneReference runeReference in _data.RunesReferences)
            {
                AettController aettController = _runesManager.GetAettController(runeReference.Rune);
                if (aettController.HasRuneAttached(runeReference.Rune))
                {
                    OnRuneAddedHandler(aettController, runeReference.Rune.ElementID);
                }
                else
                {
                    OnRuneRemovedHandler(aettController, runeReference.Rune.ElementID);
                }
            }
        }

        /// <summary>
        /// Detaches the same handlers that InitializeRuneVisualization attached to each aett.
        /// </summary>
        private void DisposeRuneVisualization()
        {
            foreach (AettController aettController in _runesManager.Aetts)
            {
                aettController.OnRuneAdded -= OnRuneAddedHandler;
                aettController.OnRuneRemoved -= OnRuneRemovedHandler;
            }
        }

        /// <summary>
        /// Looks up the rune's object in the table data by id and shows it; ids without an object
        /// are ignored.
        /// </summary>
        private void OnRuneAddedHandler(AettController p_controller, UintID p_runeID)
        {
            var obj = _data.GetRuneObject(p_runeID);
            obj?.SetActive(true);
        }

        /// <summary>
        /// Hides the rune's object; ids without an object are ignored.
        /// </summary>
        private void OnRuneRemovedHandler(AettController p_controller, UintID p_runeID)
        {
            var obj = _data.GetRuneObject(p_runeID);
            obj?.SetActive(false);
        }
    }
}
