/*
 * Panel scheme asset that hands its serialized enchant marker prefab and items scene config to a
 * new EnchantingUIController each time the panel system asks for a controller.
 */
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Rune/Enchanting Panel Controller Scheme", fileName = "Enchanting_Controller_Scheme")]
    public class EnchantingUIControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField]
        private GameObject _enchantPrefab;

        [SerializeField]
        private ItemsSceneConfigSO _itemsSceneConfig;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) => new EnchantingUIController(ref p_baseData, _enchantPrefab, _itemsSceneConfig);
    }
}
