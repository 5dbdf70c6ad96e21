/*
 * Interaction subclass for the runes table that adds no behavior, passing the instigator and the
 * table's interactable manager straight to the base constructor.
 */
using ElleLia.VF.Interaction.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Rune.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    internal class RunesTableInteraction : Interaction.Logic.Interaction
    {
        public RunesTableInteraction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable) : base(p_instigator, p_interactable)
        {
        }
    }
}
