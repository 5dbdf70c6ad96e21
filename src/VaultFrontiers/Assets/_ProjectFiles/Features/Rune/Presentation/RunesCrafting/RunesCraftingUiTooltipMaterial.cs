/*
 * Single material row in the crafting tooltip, showing the material's icon, its name and an amount
 * string such as "2/5", built as current amount over needed amount.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    internal class RunesCraftingUiTooltipMaterial : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private TextMeshProUGUI _nameText;

        internal void UpdateValues(Sprite p_icon, int p_currentAmount, int p_amount, string p_nameText)
        {
            _iconImage.sprite = p_icon;
            _amountText.text = $"{p_currentAmount}/{p_amount}";
            _nameText.text = p_nameText;
        }
    }
}
