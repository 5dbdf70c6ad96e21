/*
 * Bonus label for one aett. Activate looks up the controller for its serialized scheme and
 * subscribes to replenish and deplete events, and Deactivate unsubscribes. Replenish shows the
 * scheme's individual and social effect descriptions, while deplete hides both groups by setting
 * alpha to 0.
 */
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Rune.Presentation
{
    internal class RunesTableUiAettLabel : MonoBehaviour
    {
        [SerializeField] private RunesAettSchemeSO _aettScheme;

        [SerializeField] private TextMeshProUGUI _playerBonusText;
        [SerializeField] private TextMeshProUGUI _settlementBonusText;
        [SerializeField] private CanvasGroup _playerBonusGroup;
        [SerializeField] private CanvasGroup _settlementBonusGroup;

        private AettController _aettController;

        public AettController CurrentAettController => _aettController;

        internal void Activate(IRunesSceneManager p_runesManager)
        {
            _aettController = p_runesManager.GetAettController(_aettScheme);
            _aettController.OnAettReplenish += AettReplenishHandler;
            _aettController.OnAettDeplete += AettDepleteHandler;
        }

        internal void Deactivate()
        {
            // Skips unsubscribing when Activate never ran.
            if (_aettController != null)
            {
                _aettController.OnAettReplenish -= AettReplenishHandler;
                _aettController.OnAettDeplete -= AettDepleteHandler;
            }
        }

        /// <summary>
        /// The argument is ignored, which lets Aetts call this with null to hide the bonuses.
        /// </summary>
        internal void AettDepleteHandler(AettController p_aettController)
        {
            _playerBonusGroup.alpha = 0;
            _settlementBonusGroup.alpha = 0;
        }

        internal void AettReplenishHandler(AettController p_aettController)
        {
            // Reads the stored controller rather than the argument, so Activate must have run
            // first; a missing effect shows "-".
            RuneEffectSO playerEffect = _aettController.Scheme.IndividualEffect;
            _playerBonusText.text = playerEffect != null ? playerEffect.Description : "-";

            RuneEffectSO socialEffect = _aettController.Scheme.SocialEffect;
            _settlementBonusText.text = socialEffect != null ? socialEffect.Description : "-";

            _playerBonusGroup.alpha = 1;
            _settlementBonusGroup.alpha = 1;
        }
    }
}
