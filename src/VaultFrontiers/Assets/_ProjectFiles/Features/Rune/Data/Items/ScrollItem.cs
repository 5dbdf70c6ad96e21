/*
 * Usable scroll item. Once base use succeeds, it posts its sound event and asks the scene's runes
 * manager to unlock the rune scheme taken from ScrollData at construction.
 */
using System;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Save.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Statistics.Logic;
using ElleLia.VF.Rune.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    public class ScrollItem : UsableItem
    {
        public override UsableData UsableData => _scrollData;

        private readonly RuneSchemeSO _runeSchemeToUnlock;
        private ScrollData _scrollData;

        public ScrollItem(UlongID p_id, Guid p_guid, ScrollData p_data) : base(p_id, p_guid, p_data)
        {
            _scrollData = p_data;
            _runeSchemeToUnlock = p_data.UnlockRune;
        }

        public override bool Use(IObjectContainer p_user, bool p_ignoreChecking = false)
        {
            // Checked before Bounded is touched, so a scene without a runes manager leaves the
            // item unchanged and reports failure.
            var runesManager = p_user.Scene.GetElement<IRunesSceneManager>(false);

            if (runesManager == null)
                return false;

            // Bounded is cleared for base.Use and set back to true only if base.Use fails; on
            // success it stays false.
            Bounded = false;

            if (base.Use(p_user, p_ignoreChecking) == false)
            {
                Bounded = true;
                return false;
            }

            _scrollData.UseEvent?.Post(p_user.GameObject);

            // The result is UnlockRune's, and base.Use has already run even if this returns false.
            return runesManager.UnlockRune(_runeSchemeToUnlock);
        }

        protected override void OnSave(ISaveRegisterController p_register)
        {
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
        }
    }
}
