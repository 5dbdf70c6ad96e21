/*
 * Tooltip for a craftable item: UpdateValues copies the icon, name and description from the
 * work-station scheme's item data, then fills the fixed array of material rows. Each row gets a
 * needed material's icon, localized name and its current-versus-needed amounts, with the current
 * amount taken from a caller-supplied lookup function. Open and Close only toggle the tooltip's
 * GameObject.
 */
using System;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    internal class RunesCraftingUiTooltip : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private RunesCraftingUiTooltipMaterial[] _materials;

        internal void Open()
        {
            gameObject.SetActive(true);
        }

        internal void Close()
        {
            gameObject.SetActive(false);
        }

        internal void UpdateValues(WorkStationItemSchemeSO p_scheme, Func<ItemSchemeSO, int> p_getItemAmountFunc)
        {
            _iconImage.sprite = p_scheme.ItemScheme.Data.Icon;
            _nameText.text = p_scheme.ItemScheme.Data.Name;
            _descriptionText.text = p_scheme.ItemScheme.Data.Description;

            UpdateMaterials(p_scheme.NeededMaterials, p_getItemAmountFunc);
        }

        private void UpdateMaterials(InspectorItem[] p_materials, Func<ItemSchemeSO, int> p_getItemAmountFunc)
        {
            for (int i = 0; i < _materials.Length; i++)
            {
                // Rows past the material count are hidden: with 4 rows and 2 materials, rows 0 and
                // 1 are filled and rows 2 and 3 are deactivated. Materials beyond the row count
                // are not shown.
                if (i >= p_materials.Length)
                {
                    _materials[i].gameObject.SetActive(false);
                    continue;
                }

                ItemSchemeSO itemScheme = p_materials[i].ItemReference.ItemScheme;
                Sprite materialIcon = itemScheme.Data.Icon;

                int amount = p_materials[i].ItemReference.GetAmount();

                int currentAmount = p_getItemAmountFunc.Invoke(itemScheme);
                _materials[i].UpdateValues(materialIcon, currentAmount, amount, itemScheme.Data.LocalizedName.GetLocalizedString());
                _materials[i].gameObject.SetActive(true);
            }
        }
    }
}
