/*
 * Database asset of rune effect groups, with a lookup from rune id to group.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    [CreateAssetMenu(menuName = "Databases/Rune/Rune Effects Database")]
    public class RuneEffectsDatabaseSO : DatabaseSO<RuneEffectsGroupSO>
    {
        [field: SerializeField]
        public override RuneEffectsGroupSO[] Elements { get; set; }

        /// <summary>
        /// Linear scan that returns the first group whose RuneScheme.ElementID equals the id.
        /// Groups without a scheme are skipped, and null means no match.
        /// </summary>
        public RuneEffectsGroupSO GetElementByRuneId(UintID p_runeId)
        {
            foreach (var element in Elements)
            {
                if (element.RuneScheme == null)
                    continue;

                if (element.RuneScheme.ElementID == p_runeId)
                    return element;
            }

            return null;
        }
    }
}
