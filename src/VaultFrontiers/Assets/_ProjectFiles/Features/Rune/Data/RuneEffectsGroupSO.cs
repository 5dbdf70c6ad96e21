/*
 * Database element that ties one rune scheme to up to three effects, for table, tool and armor.
 * ElementName is the asset's name, and the armor slot is serialized but hidden in the inspector.
 * Any slot may be left null.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Data
{
    public class RuneEffectsGroupSO : DatabaseElementSO
    {
        public override string ElementName => name;

        public RuneSchemeSO RuneScheme => _runeScheme;

        public RuneEffectSO TableEffect => _tableEffect;
        public RuneEffectSO ToolEffect => _toolEffect;
        public RuneEffectSO ArmorEffect => _armorEffect;

        [SerializeField]
        private RuneSchemeSO _runeScheme;

        [SerializeField]
        private RuneEffectSO _tableEffect;

        [SerializeField]
        private RuneEffectSO _toolEffect;

        [SerializeField, HideInInspector]
        private RuneEffectSO _armorEffect;
    }
}
