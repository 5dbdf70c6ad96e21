/*
 * When installed, creates a runes crafting stage manager from the container, the workbench config
 * assigned in the inspector, the stage data and the scroll shelf references.
 */
using ElleLia.VF.Production.Workbench.Data;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.Rune.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    public class RunesCraftingStageInstaller : WorkStationStageInstaller
    {
        [SerializeField]
        private WorkbenchStageConfigSO _config;
        
        [SerializeField]
        private ScrollShelfReference[] _shelfReferences;

        public override void Install()
        {
            new RunesCraftingStageManager(Container, _config, _stageData, _shelfReferences);
        }
    }
}
