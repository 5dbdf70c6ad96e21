/*
 * Holds one aett's data as a ScriptableObject asset created from the editor menu, with serialized
 * references to its runes, two rune effects, another aett scheme, and an icon, a color and an
 * index. Each field is exposed through a read-only property. Name uses the localized string but
 * falls back to the asset name when that string is empty.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;
using UnityEngine.Localization;

// Rune package
namespace ElleLia.VF.Rune.Data
{
    /// <summary>
    /// Aett scheme contains all necessary data of a single aett.
    /// </summary>
    [CreateAssetMenu(menuName = "Schemes/Rune/Aett Scheme", fileName = "Aett_Scheme")]
    public class RunesAettSchemeSO : DatabaseElementSO
    {
        // local serialized fields: ------------------------------------------------------------------------------------
        [SerializeField]
        private LocalizedString _name = null;

        [SerializeField]
        private Sprite _icon = null;

        /// <summary>
        /// Defaults to white when nothing is assigned in the inspector.
        /// </summary>
        [SerializeField]
        private Color _color = Color.white;

        /// <summary>
        /// Points to another asset of this same scheme type, returned as UnlockAett.
        /// </summary>
        [SerializeField]
        private RunesAettSchemeSO _unlockAett = null;

        /// <summary>
        /// Runes returns this same array instance, so changes made by callers alter the asset's
        /// data.
        /// </summary>
        [SerializeField]
        private RuneSchemeSO[] _runes = null;

        /// <summary>
        /// Returned as IndividualEffect; a separate effect asset from the social one below.
        /// </summary>
        [SerializeField]
        private RuneEffectSO _individualEffect = null;

        [SerializeField]
        private RuneEffectSO _socialEffect = null;

        /// <summary>
        /// Serialized integer returned through Index, starting at 0 unless set in the inspector.
        /// </summary>
        [SerializeField]
        private int _index = 0;

        // IDatabaseElement implementation: ----------------------------------------------------------------------------
        /// <inheritdoc/>
        public override string ElementName => name;

        // public accessors: -------------------------------------------------------------------------------------------
        /// <inheritdoc cref="_name"/>
        public string Name => _name.IsEmpty ? ElementName : _name.GetLocalizedString();

        /// <inheritdoc cref="_icon"/>
        public Sprite Icon => _icon;

        /// <inheritdoc cref="_color"/>
        public Color Color => _color;

        /// <inheritdoc cref="_unlockAett"/>
        public RunesAettSchemeSO UnlockAett => _unlockAett;

        /// <inheritdoc cref="_runes"/>
        public RuneSchemeSO[] Runes => _runes;

        /// <inheritdoc cref="_individualEffect"/>
        public RuneEffectSO IndividualEffect => _individualEffect;

        /// <inheritdoc cref="_socialEffect"/>
        public RuneEffectSO SocialEffect => _socialEffect;

        /// <inheritdoc cref="_index"/>
        public int Index => _index;
    }
}
