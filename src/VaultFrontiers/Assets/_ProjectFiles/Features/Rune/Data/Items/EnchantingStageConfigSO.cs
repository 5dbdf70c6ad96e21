/*
 * Work-station stage config asset that adds a localized display name, resolved on each read of
 * Name, and an array of item categories exposed unchanged.
 */
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Data;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Rune.Data
{
    [CreateAssetMenu(menuName = "Configs/Production/Rune/Enchanting Stage Config", fileName = "Enchanting_Stage_Config")]
    public class EnchantingStageConfigSO : WorkStationStageConfigSO
    {
        public string Name => _name.GetLocalizedString(); 
        public ItemCategorySO[] ItemCategories => _itemCategories;

        [SerializeField]
        private LocalizedString _name;

        [SerializeField]
        private ItemCategorySO[] _itemCategories;
    }
}
