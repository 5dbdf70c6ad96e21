using ElleLia.VF.Settlement.Data;

// Production package
namespace ElleLia.VF.Production.Workbench.Logic
{
    /// <summary>
    /// An order to produce one scheme.
    /// </summary>
    public class WorkbenchOrder
    {
        public WorkStationItemSchemeSO Scheme { get; set; }
    }
}
