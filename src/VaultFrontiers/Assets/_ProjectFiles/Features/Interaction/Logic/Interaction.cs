/*
 * Runs the player's look-and-interact cycle. LookAt stores a selectable interactable and its hit,
 * LookAway clears it, and Interact asks the selected interactable to create an Interaction. The
 * player manager holds at most one interaction; the slot frees only when that interaction's
 * FinishInteraction raises OnFinished, which unhooks the handler and clears it. The scene manager
 * turns an input action name into a bracketed key label for prompts.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using UnityEngine;

// Interaction package
namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// An object the player can look at and interact with.
    /// </summary>
    public interface IInteractableObjectManager
    {
        InteractionDefinitionSO InteractionDefinition { get; }
        event Action OnInteractableUpdate;
        Transform DetectableTransform { get; }
        string InteractableName { get; }
        bool CanBeSelected { get; }

        void AssignToInteraction();
        bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction p_interaction);
    }

    /// <summary>
    /// An object that starts interactions.
    /// </summary>
    public interface IInteractionObjectManager
    {
        IObjectContainer Container { get; }
    }

    public class Interaction
    {
        public IInteractionObjectManager Instigator { get; }
        public IInteractableObjectManager Interactable { get; }

        public event Action<Interaction> OnFinished;

        public Interaction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable)
        {
            Instigator = p_instigator;
            Interactable = p_interactable;
        }

        /// <summary>
        /// This is the only path that frees the player's interaction slot; an interaction that is
        /// never finished keeps Interact returning false.
        /// </summary>
        public void FinishInteraction() => OnFinished?.Invoke(this);
    }

    public interface IInteractionSceneManager : ILogicManager<ISceneContainer>
    {
        string GetInputBindingString(string p_input);
    }

    /// <summary>
    /// Knows the key bound to each input action.
    /// </summary>
    public class InteractionSceneManager : LogicManager<ISceneContainer>, IInteractionSceneManager
    {
        private readonly IReadOnlyDictionary<string, string> _bindings;

        public InteractionSceneManager(ISceneContainer p_container, IReadOnlyDictionary<string, string> p_bindings) : base(p_container)
        {
            _bindings = p_bindings;
        }

        /// <summary>
        /// Wraps the bound key in brackets, so a binding of E gives "[E]". An action with no
        /// binding gives "[?]" instead of failing.
        /// </summary>
        public string GetInputBindingString(string p_input) => _bindings.TryGetValue(p_input, out string key) ? $"[{key}]" : "[?]";
    }

    public interface IInteractionPlayerManager : ILogicManager<IObjectContainer>, IInteractionObjectManager
    {
        event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        event Action<IInteractableObjectManager, RaycastHit> OnInteractableSelected;
        event Action OnInteractableDeselected;

        void LookAt(IInteractableObjectManager p_interactable, RaycastHit p_hit);
        void LookAway();
        bool Interact();
    }

    /// <summary>
    /// The player looks at an interactable and interacts with it, one interaction at a time.
    /// </summary>
    public class InteractionPlayerManager : LogicManager<IObjectContainer>, IInteractionPlayerManager
    {
        private IInteractableObjectManager _selected;
        private RaycastHit _hit;
        private Interaction _interaction;

        public event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        public event Action<IInteractableObjectManager, RaycastHit> OnInteractableSelected;
        public event Action OnInteractableDeselected;

        public InteractionPlayerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void LookAt(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            // A non-selectable target is ignored completely: the previous selection and hit stay,
            // and no event fires.
            if (!p_interactable.CanBeSelected) return;

            // A new selection replaces the old one without raising OnInteractableDeselected first.
            _selected = p_interactable;
            _hit = p_hit;
            OnInteractableSelected?.Invoke(p_interactable, p_hit);
        }

        public void LookAway()
        {
            // Makes the deselect event fire once per selection; a repeated LookAway does nothing.
            // The stored hit is left in place and is only read while something is selected.
            if (_selected == null) return;

            _selected = null;
            OnInteractableDeselected?.Invoke();
        }

        public bool Interact()
        {
            // Refused when nothing is selected or an earlier interaction has not finished yet.
            if (_selected == null || _interaction != null) return false;
            // The interactable decides whether an interaction starts; on false no state changes
            // and no event fires.
            if (!_selected.TryCreateInteraction(this, _hit, out Interaction interaction)) return false;

            _interaction = interaction;
            // The finish handler is hooked before AssignToInteraction and OnStartInteraction run,
            // so a finish raised during those calls still clears the slot.
            _interaction.OnFinished += InteractionFinishedHandler;
            _selected.AssignToInteraction();
            OnStartInteraction?.Invoke(_selected, _hit);
            return true;
        }

        private void InteractionFinishedHandler(Interaction p_interaction)
        {
            // Unhooking keeps the finished Interaction from calling back into this manager.
            // Clearing the slot lets the next Interact go through.
            p_interaction.OnFinished -= InteractionFinishedHandler;
            _interaction = null;
        }
    }
}
