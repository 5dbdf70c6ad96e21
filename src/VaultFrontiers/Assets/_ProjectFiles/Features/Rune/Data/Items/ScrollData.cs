/*
 * Usable item data for scrolls: a Wwise event posted when the scroll is used and the rune scheme
 * that its use unlocks.
 */
using System;
using AK.Wwise;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    [Serializable]
    public class ScrollData : UsableData
    {
        public AK.Wwise.Event UseEvent => _useEvent;

        public RuneSchemeSO UnlockRune => _unlockRune;

        [SerializeField]
        private AK.Wwise.Event _useEvent = new AK.Wwise.Event();

        [SerializeField]
        private RuneSchemeSO _unlockRune;
    }
}
