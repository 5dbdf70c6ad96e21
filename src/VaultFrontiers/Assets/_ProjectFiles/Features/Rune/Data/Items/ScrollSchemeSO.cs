/*
 * Item scheme asset for scrolls. It serializes one ScrollData and passes that same object, with
 * the given id and guid, to each ScrollItem it creates.
 */
using ElleLia.VF.Items.Data;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    [CreateAssetMenu(menuName = "Schemes/Items/Scroll Item Scheme")]
    public class ScrollSchemeSO : ItemSchemeSO
    {
        public override ItemData Data => _data;

        [SerializeField]
        private ScrollData _data = new ScrollData();

        protected override Item CreateItem(UlongID p_id, System.Guid p_guid)
        {
            return new ScrollItem(p_id, p_guid, _data);
        }
    }
}
