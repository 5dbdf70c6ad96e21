// Small working replacement for the maker's framework ElleLia.Core.UI: panel elements with named references and
// runtime elements made from a template, panel controllers shown and hidden through their CanvasGroup, and the
// scene's UI manager that creates each panel from its scheme.
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.UI.Data
{
    public class UiElement : MonoBehaviour
    {
        [SerializeField]
        private GameObject _template;

        private readonly List<RectTransform> _runtimeElements = new();

        public Transform Transform => transform;
        public IReadOnlyList<RectTransform> RuntimeElements => _runtimeElements;

        /// <summary>
        /// The component of that type on the element's object or a child with that name.
        /// </summary>
        public T GetReference<T>(string p_name) where T : Component =>
            transform.GetComponentsInChildren<T>(true).FirstOrDefault(x => x.name == p_name);

        public T[] GetAllReferencesOfType<T>() => transform.GetComponentsInChildren<T>(true);

        /// <summary>
        /// Instantiates the element's template under it.
        /// </summary>
        public RectTransform AddRuntimeElement()
        {
            var element = (RectTransform)Instantiate(_template, transform).transform;
            element.gameObject.SetActive(true);
            _runtimeElements.Add(element);
            return element;
        }

        public void DestroyAllRuntimeElements()
        {
            foreach (RectTransform element in _runtimeElements) Destroy(element.gameObject);
            _runtimeElements.Clear();
        }
    }

    public class PanelReferences : MonoBehaviour
    {
        [SerializeField]
        private UiElement[] _panelElements;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        public UiElement[] PanelElements => _panelElements;
        public CanvasGroup CanvasGroup => _canvasGroup;
    }
}

namespace ElleLia.Core.UI.Logic
{
    using ElleLia.Core.UI.Data;

    public struct PanelControllerBaseData
    {
        public ISceneContainer SceneContainer;
        public PanelReferences PanelReferences;
    }

    public abstract class PanelController
    {
        protected ISceneContainer SceneContainer { get; }
        protected PanelReferences PanelReferences { get; }

        public bool IsActive { get; private set; }

        protected PanelController(ref PanelControllerBaseData p_baseData)
        {
            SceneContainer = p_baseData.SceneContainer;
            PanelReferences = p_baseData.PanelReferences;
            PanelReferences.CanvasGroup.alpha = 0;
        }

        public abstract void OnStart();
        public abstract void OnDispose();

        /// <summary>
        /// Shows or hides the panel through its CanvasGroup; there is no animation here, so both are immediate.
        /// </summary>
        public void ShowHidePanel(bool p_show, bool p_animate = true)
        {
            if (p_show == IsActive) return;

            if (p_show)
            {
                PreActivationLogic();
                ActivationLogic();
            }
            else
            {
                PreDeactivationLogic();
                DeactivationLogic();
            }
        }

        public virtual void PreActivationLogic() => IsActive = true;
        public virtual void ActivationLogic() => SetVisible(true);
        public virtual void PreDeactivationLogic() => IsActive = false;
        public virtual void DeactivationLogic() => SetVisible(false);

        private void SetVisible(bool p_visible)
        {
            PanelReferences.CanvasGroup.alpha = p_visible ? 1 : 0;
            PanelReferences.CanvasGroup.interactable = p_visible;
            PanelReferences.CanvasGroup.blocksRaycasts = p_visible;
        }

        /// <summary>
        /// Frees the cursor for a panel, or locks it back for the game.
        /// </summary>
        public static void SetCursorAvailability(bool p_available)
        {
            Cursor.visible = p_available;
            Cursor.lockState = p_available ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }

    public abstract class PanelControllerSchemeSO : ScriptableObject
    {
        public abstract PanelController CreatePanelController(ref PanelControllerBaseData p_baseData);
    }

    public interface IUiSceneManager : ILogicManager<ISceneContainer>
    {
        T GetPanel<T>(string p_name = "") where T : PanelController;
    }

    /// <summary>
    /// Creates each panel from its scheme and references, then starts them all.
    /// </summary>
    public class UiSceneManager : LogicManager<ISceneContainer>, IUiSceneManager
    {
        private readonly (PanelControllerSchemeSO Scheme, PanelReferences References)[] _panelsData;
        private readonly List<(string Name, PanelController Controller)> _panels = new();

        public UiSceneManager(ISceneContainer p_container, params (PanelControllerSchemeSO, PanelReferences)[] p_panels) : base(p_container)
        {
            _panelsData = p_panels;
        }

        public void InitializeElement()
        {
            foreach (var (scheme, references) in _panelsData)
            {
                var baseData = new PanelControllerBaseData { SceneContainer = Container, PanelReferences = references };
                _panels.Add((references.name, scheme.CreatePanelController(ref baseData)));
            }

            foreach (var panel in _panels) panel.Controller.OnStart();
        }

        public void DisposeElement()
        {
            foreach (var panel in _panels) panel.Controller.OnDispose();
        }

        public T GetPanel<T>(string p_name = "") where T : PanelController =>
            _panels.Where(x => p_name == "" || x.Name == p_name).Select(x => x.Controller).OfType<T>().FirstOrDefault();
    }
}
