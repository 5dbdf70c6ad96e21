/*
 * Item upgrade that adds a percentage modifier to one statistic of the container it is activated
 * on and removes it on deactivation. It persists the rune id, the statistic id and the modifier
 * value through the save register.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Statistics.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    public class RuneStatisticItemUpgrade : RuneItemUpgrade
    {
        private UlongID _statisticId;
        private StatisticModifier _modifier;

        public RuneStatisticItemUpgrade(UintID p_runeId, InspectorStatisticReference p_reference, float p_value) : base(p_runeId)
        {
            _statisticId = new UlongID(p_reference.ReferenceID);
            // Percent to fraction: p_value 20 gives 0.2.
            _modifier = new StatisticModifier(p_value / 100, true);
        }

        /// <summary>
        /// Used before Load; fields stay default until Load fills them.
        /// </summary>
        public RuneStatisticItemUpgrade()
        {

        }

        public override void Activate(IObjectContainer p_objectContainer)
        {
            // A missing statistics manager or statistic makes Activate and Deactivate do nothing.
            var statisticsManager = p_objectContainer.GetElement<IStatisticsObjectManager>(false);
            var statistic = statisticsManager?.GetStatistic(_statisticId, true);

            if (statistic == null)
                return;

            statistic.AddModifier(_modifier);
        }

        public override void Deactivate(IObjectContainer p_objectContainer)
        {
            var statisticsManager = p_objectContainer.GetElement<IStatisticsObjectManager>(false);
            var statistic = statisticsManager?.GetStatistic(_statisticId, true);

            if (statistic == null)
                return;

            statistic.RemoveModifier(_modifier);
        }

        public override void Save(ISaveRegisterController p_register)
        {
            // Keys 0, 1 and 2 must match the ones read in Load.
            p_register.SetValue(0u, RuneId, true);
            p_register.SetValue(1u, _statisticId, true);
            p_register.SetValue(2u, _modifier.Value, true);
        }

        public override void Load(ILoadRegisterController p_register)
        {
            RuneId = p_register.GetValue<UintID>(0u, true);
            _statisticId = p_register.GetValue<UlongID>(1u, true);

            // The stored value is already the fraction, so it is not divided again: 0.2 saved
            // reloads as 0.2.
            var modifierValue = p_register.GetValue<float>(2u, true);
            _modifier = new StatisticModifier(modifierValue, true);
        }
    }
}
