/*
 * Interaction prompt for rune tables. Initialize resolves the interaction scene manager, the
 * definition matching InteractionDefinitionID from the project database and three named text
 * references, and it must run before Setup. Setup keeps the hovered object only when it is a
 * rune-table manager, fills the prompt, and subscribes to the table's update event so the object
 * name, input binding string and action text refresh when the table changes. Disable removes that
 * subscription.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Rune.Logic;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Rune.Presentation
{
    public class RunesTableInteractionUiSubcontroller : IInteractionSubcontroller
    {
        private IInteractionSceneManager _interactionSceneManager;
        private IRunesTableObjectManager _runeTableManager;

        private InteractionDefinitionSO _interactionDefinition;

        private TextMeshProUGUI _objectName;
        private TextMeshProUGUI _inputText;
        private TextMeshProUGUI _actionText;

        public uint InteractionUIPanelIndex => 0;
        public uint InteractionDefinitionID => 458774;

        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            _interactionSceneManager = p_container.GetElement<IInteractionSceneManager>();
            InteractionsDatabaseSO interactionDatabase = p_container.Project.Databases.GetElement<InteractionsDatabaseSO>();
            _interactionDefinition = interactionDatabase.GetElementByID( InteractionDefinitionID);

            _objectName = p_uiElement.GetReference<TextMeshProUGUI>("Object Name");
            _inputText = p_uiElement.GetReference<TextMeshProUGUI>("Input Text");
            _actionText = p_uiElement.GetReference<TextMeshProUGUI>("Action Text");
        }

        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // For any other interactable the cast yields null, so the field is cleared and any
            // later UpdateUI call does nothing.
            _runeTableManager = p_interactable as IRunesTableObjectManager;
            if (_runeTableManager == null) return;

            UpdateUI();

            // Removing before adding keeps exactly one UpdateUI handler when Setup runs again for
            // the same table.
            _runeTableManager.OnInteractableUpdate -= UpdateUI;
            _runeTableManager.OnInteractableUpdate += UpdateUI;
        }

        public void Disable()
        {
            _runeTableManager.OnInteractableUpdate -= UpdateUI;
        }

        private void UpdateUI()
        {
            if (_runeTableManager == null) return;

            _objectName.text = _runeTableManager.InteractableName;
            _inputText.text = _interactionSceneManager.GetInputBindingString(_interactionDefinition.Input);
            _actionText.text = _runeTableManager.InteractionDefinition.GetInteractionText();
        }
    }
}
