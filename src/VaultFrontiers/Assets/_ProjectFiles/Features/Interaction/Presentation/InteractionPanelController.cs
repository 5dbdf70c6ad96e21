/*
 * Shows the interaction prompt while the player has an interactable selected and hides it on
 * deselect. Each subcontroller serves one interaction definition ID and is bound at start to the
 * panel element at its index. On selection, the first subcontroller whose ID matches the
 * interactable's definition fills the prompt. The scheme asset stores the subcontrollers as
 * serialized references and builds the controller with them.
 */
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

// Interaction package
namespace ElleLia.VF.Interaction.Presentation
{
    /// <summary>
    /// Fills the interaction prompt for one interaction definition.
    /// </summary>
    public interface IInteractionSubcontroller
    {
        uint InteractionUIPanelIndex { get; }
        uint InteractionDefinitionID { get; }

        void Initialize(UiElement p_uiElement, ISceneContainer p_container);
        void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit);
        void Disable();
    }

    /// <summary>
    /// The prompt shown while the player looks at an interactable, filled by the subcontroller of its definition.
    /// </summary>
    public class InteractionPanelController : PanelController
    {
        private readonly IInteractionSubcontroller[] _subcontrollers;

        private IInteractionPlayerManager _playerInteraction;
        private IInteractionSubcontroller _activeSubcontroller;

        public InteractionPanelController(ref PanelControllerBaseData p_baseData, IInteractionSubcontroller[] p_subcontrollers) : base(ref p_baseData)
        {
            _subcontrollers = p_subcontrollers;
        }

        public override void OnStart()
        {
            foreach (IInteractionSubcontroller subcontroller in _subcontrollers)
                subcontroller.Initialize(PanelReferences.PanelElements[subcontroller.InteractionUIPanelIndex], SceneContainer);

            // Player events are subscribed only after every subcontroller is initialized, so no
            // selection can reach an unbound subcontroller.
            _playerInteraction = SceneContainer.Project.Player.GetElement<IInteractionPlayerManager>(true);
            _playerInteraction.OnInteractableSelected += InteractableSelectedHandler;
            _playerInteraction.OnInteractableDeselected += InteractableDeselectedHandler;
        }

        public override void OnDispose()
        {
            // Relies on OnStart having set _playerInteraction before disposal.
            _playerInteraction.OnInteractableSelected -= InteractableSelectedHandler;
            _playerInteraction.OnInteractableDeselected -= InteractableDeselectedHandler;
        }

        private void InteractableSelectedHandler(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            // Matches on the definition's ElementID value. When no subcontroller serves that
            // definition, nothing is set up and the panel is not shown.
            _activeSubcontroller = _subcontrollers.FirstOrDefault(x => x.InteractionDefinitionID == p_interactable.InteractionDefinition.ElementID.Value);
            if (_activeSubcontroller == null) return;

            _activeSubcontroller.Setup(p_interactable, p_hit);
            ShowHidePanel(true);
        }

        private void InteractableDeselectedHandler()
        {
            // The null check covers selections that had no matching subcontroller; the panel is
            // hidden either way.
            _activeSubcontroller?.Disable();
            _activeSubcontroller = null;
            ShowHidePanel(false);
        }
    }

    public class InteractionPanelControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeReference]
        private IInteractionSubcontroller[] _subcontrollers;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) =>
            new InteractionPanelController(ref p_baseData, _subcontrollers);
    }
}
