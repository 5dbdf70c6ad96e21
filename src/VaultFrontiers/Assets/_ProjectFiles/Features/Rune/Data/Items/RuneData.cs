/*
 * Serializable item data for runes, adding nothing to ItemData.
 */
using System;
using ElleLia.VF.Items.Data;

namespace ElleLia.VF.Rune.Data
{
    [Serializable]
    public class RuneData : ItemData
    {
    }
}
