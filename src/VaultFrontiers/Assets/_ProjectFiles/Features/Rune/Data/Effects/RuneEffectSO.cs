/*
 * Base asset for a rune effect. Subclasses supply the formatted description and the ItemUpgrade
 * for a rune id, and may override OnActivate and OnDeactivate. The internal Activate and
 * Deactivate pass the player container straight to those hooks.
 */
using ElleLia.VF.Items.Data;
using ElleLia.Core.Architecture.Data;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Rune.Data
{
    public abstract class RuneEffectSO : SerializedScriptableObject
    {
        /// <summary>
        /// Raw localized template, resolved on every read; subclasses format it in GetDescription.
        /// </summary>
        public string DescriptionFormat => _description.GetLocalizedString();
        public string Description => GetDescription();

        [SerializeField]
        private LocalizedString _description;

        internal void Activate(IObjectContainer p_playerContainer)
        {
            OnActivate(p_playerContainer);
        }

        internal void Deactivate(IObjectContainer p_playerContainer)
        {
            OnDeactivate(p_playerContainer);
        }

        protected abstract string GetDescription();
        public abstract ItemUpgrade GetUpgrade(UintID p_runeId);

        protected virtual void OnActivate(IObjectContainer p_playerContainer)
        {
        }

        protected virtual void OnDeactivate(IObjectContainer p_playerContainer)
        {
        }
    }
}
