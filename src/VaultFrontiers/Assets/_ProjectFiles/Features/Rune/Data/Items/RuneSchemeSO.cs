/*
 * Item scheme asset for runes. It serializes one RuneData, and CreateItem passes that same data
 * object, with the given id and guid, to each new RuneItem.
 */
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Data;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    [CreateAssetMenu(menuName = "Schemes/Items/Rune Item Scheme")]
    public class RuneSchemeSO : ItemSchemeSO
    {
        public override ItemData Data => _data;

        [SerializeField]
        private RuneData _data = new RuneData();

        protected override Item CreateItem(UlongID p_id, System.Guid p_guid)
        {
            return new RuneItem(p_id, p_guid, _data);
        }
    }
}
