/*
 * Prefab-side components for the enchanting panel's rows: they expose serialized icons, texts,
 * buttons and selection or lock objects, while the presentation classes fill in the Item, Rune or
 * Group data and wire the clicks. RuneEnchantingUiItem can also spawn enchant markers that show a
 * rune icon.
 */
using ElleLia.VF.Items.Data;
using ElleLia.VF.Rune.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    /// <summary>
    /// Single rune marker placed inside an item row; it shows the rune's icon.
    /// </summary>
    public class RuneEnchantingUiEnchant : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;

        internal void UpdateRune(RuneSchemeSO p_runeScheme)
        {
            _icon.sprite = p_runeScheme.Data.Icon;
        }
    }

    public class RuneEnchantingUiItem : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private GameObject _selection;

        [SerializeField]
        private Transform _enchants;

        [SerializeField]
        private TextMeshProUGUI _name;

        [SerializeField]
        private TextMeshProUGUI _type;

        [SerializeField]
        private TextMeshProUGUI _durability;

        [SerializeField]
        private TextMeshProUGUI _weight;

        [SerializeField]
        private TextMeshProUGUI _value;

        public Item Item { get; set; }
        /// <summary>
        /// Set to true by Items when a rune upgrade is found; nothing in this component resets it.
        /// </summary>
        public bool IsEnchanted { get; set; }
        public Image Icon => _icon;
        public Button Button => _button;
        public GameObject Selection => _selection;
        public TextMeshProUGUI Name => _name;
        public TextMeshProUGUI Type => _type;
        public TextMeshProUGUI Durability => _durability;
        public TextMeshProUGUI Weight => _weight;
        public TextMeshProUGUI Value => _value;

        internal void AddEnchant(GameObject p_enchantPrefab, RuneSchemeSO p_runeScheme)
        {
            // Markers are added under _enchants and not removed here, so each call adds one more
            // icon.
            Instantiate(p_enchantPrefab, _enchants).GetComponent<RuneEnchantingUiEnchant>().UpdateRune(p_runeScheme);
            // Rebuilds the layout holding the name text at once, so the row's size reflects the
            // new marker in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_name.transform.parent.GetComponent<RectTransform>());
        }
    }

    public class RuneEnchantingUiRune : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Image _frame;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private GameObject _selection;

        [SerializeField]
        private GameObject _lock;

        public RuneSchemeSO Rune { get; set; }
        public Image Icon => _icon;
        public Image Frame => _frame;
        public Button Button => _button;
        public GameObject Selection => _selection;
        /// <summary>
        /// Shown by Runes when OnHasRune reports the player lacks this rune.
        /// </summary>
        public GameObject Lock => _lock;
    }

    public class RuneEnchantingUiTab : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private GameObject _selection;

        public ItemCategoriesGroupSO Group { get; set; }
        public Image Icon => _icon;
        public Button Button => _button;
        public GameObject Selection => _selection;
    }
}
