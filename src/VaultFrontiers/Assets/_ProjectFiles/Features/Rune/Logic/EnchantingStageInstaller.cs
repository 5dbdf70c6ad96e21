/*
 * Creates an enchanting stage manager from the container, the config assigned in the inspector and
 * this installer's stage data.
 */
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    public class EnchantingStageInstaller : WorkStationStageInstaller
    {
        [SerializeField]
        private EnchantingStageConfigSO _config;
        
        public override void Install()
        {
            new EnchantingStageManager(Container, _config, _stageData);
        }
    }
}
