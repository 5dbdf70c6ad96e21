using ElleLia.Core.Architecture.Data;
using UnityEngine;

// Rune package
namespace ElleLia.VF.Rune.Data
{
    /// <summary>
    /// Store multiple aetts in a single database.
    /// </summary>
    [CreateAssetMenu(menuName = "Databases/Rune/Aetts database", fileName = "Aetts_Database")]
    public class RunesAettsDatabaseSO : DatabaseSO<RunesAettSchemeSO>
    {
        // DatabaseSO implementation: ----------------------------------------------------------------------------------
        /// <inheritdoc/>
        [field: SerializeField]
        public override RunesAettSchemeSO[] Elements { get; set; }
    }
}
