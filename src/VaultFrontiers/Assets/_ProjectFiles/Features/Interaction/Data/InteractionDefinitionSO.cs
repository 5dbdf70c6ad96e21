/*
 * Describes an interaction as a database element: a localized text resolved on each request and
 * the name of the input action that triggers it. A database asset holds all such definitions.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;
using UnityEngine.Localization;

// Interaction package
namespace ElleLia.VF.Interaction.Data
{
    /// <summary>
    /// What an interaction is called and which input action starts it.
    /// </summary>
    public class InteractionDefinitionSO : DatabaseElementSO
    {
        [SerializeField]
        private LocalizedString _interactionText = new LocalizedString();

        [SerializeField]
        private string _input;

        /// <summary>
        /// The element name is the asset's own name.
        /// </summary>
        public override string ElementName => name;

        public string Input => _input;

        /// <summary>
        /// Resolves the localized string on every call, so the current locale is used.
        /// </summary>
        public string GetInteractionText() => _interactionText.GetLocalizedString();
    }

    public class InteractionsDatabaseSO : DatabaseSO<InteractionDefinitionSO>
    {
        [field: SerializeField]
        public override InteractionDefinitionSO[] Elements { get; set; }
    }
}
