/*
 * Rune effect that scales one statistic by a percentage. Activate adds a shared modifier to the
 * player's statistic and Deactivate removes it, while GetUpgrade packs the same statistic and
 * percentage into a RuneStatisticItemUpgrade.
 */
using ElleLia.VF.Items.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.Statistics.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    [CreateAssetMenu(menuName = "Definitions/Rune/Rune Statistic Effect", fileName = "Rune_Effect")]
    public class RuneStatisticEffectSO : RuneEffectSO
    {
        [SerializeField]
        private InspectorStatisticReference _statisticReference;

        /// <summary>
        /// Entered as a percent; 15 becomes a modifier value of 0.15 in OnActivate.
        /// </summary>
        [SerializeField, Space]
        private float _percentageModifier;

        /// <summary>
        /// One instance per effect asset, reused across activations so Deactivate passes the same
        /// object that Activate added.
        /// </summary>
        private StatisticModifier _globalModifier;

        protected override string GetDescription()
        {
            return string.Format(DescriptionFormat, _percentageModifier);
        }

        public override ItemUpgrade GetUpgrade(UintID p_runeId)
        {
            return new RuneStatisticItemUpgrade(p_runeId, _statisticReference, _percentageModifier);
        }

        protected override void OnActivate(IObjectContainer p_playerContainer)
        {
            // A new modifier is built only when none exists or its value is zero, so with a
            // nonzero percentage the first instance is kept for later activations.
            if (_globalModifier == null || _globalModifier.Value == 0)
            {
                _globalModifier = new StatisticModifier(_percentageModifier / 100f, true);
            }

            var statistic = GetStatistic(p_playerContainer);
            statistic?.AddModifier(_globalModifier);
        }

        protected override void OnDeactivate(IObjectContainer p_playerContainer)
        {
            var statistic = GetStatistic(p_playerContainer);
            statistic?.RemoveModifier(_globalModifier);
        }

        private IStatistic GetStatistic(IObjectContainer p_playerContainer)
        {
            var statisticManager = p_playerContainer.GetElement<IStatisticsObjectManager>(true);
            var id = new UlongID(_statisticReference.ReferenceID);

            return statisticManager.GetStatistic(id, false);
        }
    }
}
