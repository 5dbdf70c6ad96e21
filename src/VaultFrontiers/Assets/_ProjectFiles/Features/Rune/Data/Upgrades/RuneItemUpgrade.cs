/*
 * Base item upgrade that records which rune produced it. RuneId has a protected setter so derived
 * types can restore it when loading.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;

namespace ElleLia.VF.Rune.Data
{
    public abstract class RuneItemUpgrade : ItemUpgrade
    {
        public UintID RuneId { get; protected set; }

        public RuneItemUpgrade(UintID p_runeId)
        {
            RuneId = p_runeId;
        }

        protected RuneItemUpgrade()
        {
        }
    }
}
