/*
 * Item type that RuneSchemeSO creates for runes. It adds no fields, and its OnSave and OnLoad
 * overrides write and read nothing in the register, leaving all state to the base Item.
 */
using System;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Save.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Rune.Data
{
    public class RuneItem : Item
    {
        public RuneItem(UlongID p_id, Guid p_guid, RuneData p_data) : base(p_id, p_guid, p_data)
        {
        }

        protected override void OnSave(ISaveRegisterController p_register)
        {
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
        }
    }
}
