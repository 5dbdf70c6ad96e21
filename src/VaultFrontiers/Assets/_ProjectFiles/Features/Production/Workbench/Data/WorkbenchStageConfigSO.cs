using ElleLia.VF.Settlement.Data;
using UnityEngine;

// Production package
namespace ElleLia.VF.Production.Workbench.Data
{
    /// <summary>
    /// What a workbench can produce.
    /// </summary>
    public class WorkbenchStageConfigSO : WorkStationStageConfigSO
    {
        [SerializeField]
        private WorkStationItemSchemeSO[] _schemes;

        public WorkStationItemSchemeSO[] Schemes => _schemes;
    }
}
