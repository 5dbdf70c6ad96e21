/*
 * Supplies work-station data types: an empty abstract asset base that stage configurations such as
 * the workbench's extend, a serializable name-and-interaction pair for a stage, an asset
 * describing one producible item with its materials, production time and amount, and a holder for
 * the user who starts a station.
 */
using System;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;
using UnityEngine.Localization;

// Settlement package
namespace ElleLia.VF.Settlement.Data
{
    /// <summary>
    /// Configuration of a work station's stage.
    /// </summary>
    public abstract class WorkStationStageConfigSO : ScriptableObject
    {
    }

    [Serializable]
    public class WorkStationStageData
    {
        [SerializeField]
        private LocalizedString _name = new LocalizedString();

        [SerializeField]
        private InteractionDefinitionSO _interactionDefinition;

        /// <summary>
        /// The localized text is resolved on every read, not cached.
        /// </summary>
        public string Name => _name.GetLocalizedString();
        public InteractionDefinitionSO InteractionDefinition => _interactionDefinition;
    }

    /// <summary>
    /// What a work station produces, from which materials, in how long.
    /// </summary>
    public class WorkStationItemSchemeSO : ScriptableObject
    {
        [SerializeField]
        private ItemSchemeSO _itemScheme;

        [SerializeField]
        private InspectorItem[] _neededMaterials;

        [SerializeField]
        private float _productionTime;

        /// <summary>
        /// A newly created asset starts at 1.
        /// </summary>
        [SerializeField]
        private int _amount = 1;

        public ItemSchemeSO ItemScheme => _itemScheme;
        public InspectorItem[] NeededMaterials => _neededMaterials;
        public float ProductionTime => _productionTime;
        public int Amount => _amount;
    }

    public class WorkStationStartingParameters
    {
        public IWorkStationUserObjectManager User { get; }

        public WorkStationStartingParameters(IWorkStationUserObjectManager p_user)
        {
            User = p_user;
        }
    }
}
