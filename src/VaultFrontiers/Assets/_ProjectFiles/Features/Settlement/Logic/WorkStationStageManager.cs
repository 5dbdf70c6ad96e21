using System;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Settlement.Data;
using UnityEngine;

// Settlement package
namespace ElleLia.VF.Settlement.Logic
{
    /// <summary>
    /// Subclasses install the stage with the data set on this component.
    /// </summary>
    public abstract class WorkStationStageInstaller : ObjectContainerInstaller
    {
        [SerializeField]
        protected WorkStationStageData _stageData;
    }

    public interface IWorkStationStageManager : ILogicManager<IObjectContainer>, IInteractableObjectManager
    {
        WorkStationStageConfigSO Config { get; }
        IWorkStationUserObjectManager User { get; }
        bool IsProcessing { get; }
    }

    /// <summary>
    /// A work station's stage: a user enters it through an interaction, starts it, and processes on it frame by frame.
    /// </summary>
    public abstract class WorkStationStageManager : LogicManager<IObjectContainer>, IWorkStationStageManager
    {
        private readonly WorkStationStageConfigSO _config;
        private readonly WorkStationStageData _stageData;
        private IWorkStationsSceneManager _stationsManager;

        protected Interaction.Logic.Interaction _interaction;
        protected bool _autoExitInteraction = true;

        public WorkStationStageConfigSO Config => _config;
        public IWorkStationUserObjectManager User { get; private set; }
        public bool IsProcessing { get; private set; }

        public InteractionDefinitionSO InteractionDefinition => _stageData.InteractionDefinition;
        public Transform DetectableTransform => Container.GameObject.transform;
        public virtual string InteractableName => _stageData.Name;
        /// <summary>
        /// Only one interaction at a time: the stage is selectable only while none is running.
        /// </summary>
        public bool CanBeSelected => _interaction == null;

        public event Action OnInteractableUpdate;

        /// <summary>
        /// Asked before a user starts the stage: all must return true.
        /// </summary>
        public event BoolDelegate<WorkStationStartingParameters> OnStarting;

        /// <summary>
        /// Run once the stage started, in order, until a handler returns false.
        /// </summary>
        public event BoolDelegate<IWorkStationStageManager> OnStarted;

        public event Action<IWorkStationStageManager> OnExited;
        public event Action<IWorkStationStageManager> OnBroken;

        protected WorkStationStageManager(IObjectContainer p_container, WorkStationStageConfigSO p_config, WorkStationStageData p_stageData) : base(p_container)
        {
            _config = p_config;
            _stageData = p_stageData;
        }

        public void InitializeElement()
        {
            _stationsManager = Container.Scene.GetElement<IWorkStationsSceneManager>(true);
            // Ticks arrive every frame, but OnTick runs only while processing.
            _stationsManager.OnTick += Tick;
            OnInitialized();
        }

        public void DisposeElement()
        {
            _stationsManager.OnTick -= Tick;
            OnDisposed();
        }

        public void AssignToInteraction() => OnInteractableUpdate?.Invoke();

        public bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction.Logic.Interaction p_interaction)
        {
            p_interaction = null;

            var user = p_instigator.Container.GetElement<IWorkStationUserObjectManager>(false);
            // Fails when the stage is already in use or the instigator has no work station user.
            if (_interaction != null || user == null) return false;

            var parameters = new WorkStationStartingParameters(user);
            // Handlers are asked in order; the first false stops the rest and rejects the start.
            // With no handlers the start is allowed.
            if (OnStarting != null && !OnStarting.GetInvocationList().All(x => ((BoolDelegate<WorkStationStartingParameters>)x)(parameters)))
                return false;

            // The interaction and user are set before EnterStage and OnStarted, so those already
            // see the stage occupied.
            _interaction = p_interaction = new Interaction.Logic.Interaction(p_instigator, this);
            User = user;
            User.EnterStage(this);

            // A false from a handler only skips the later handlers; it never undoes the start, and
            // true is still returned.
            if (OnStarted != null)
                foreach (BoolDelegate<IWorkStationStageManager> handler in OnStarted.GetInvocationList())
                    if (!handler(this)) break;

            return true;
        }

        /// <summary>
        /// Starts processing and the user's action animation.
        /// </summary>
        public void Process()
        {
            // Needs a user from a running interaction, as User is null otherwise. The flag is set
            // first, so the next tick already calls OnTick.
            IsProcessing = true;
            OnProcess();
            User.PlayActionAnimation();
        }

        public void ExitProcess()
        {
            IsProcessing = false;
            OnExitProcess();
            // Raised before the interaction ends, so handlers still see User.
            OnExited?.Invoke(this);

            // With _autoExitInteraction false the user stays on the stage after processing.
            if (_autoExitInteraction) ExitInteraction();
        }

        public void BreakProcess()
        {
            // Unlike ExitProcess, this keeps the interaction and the user; only processing stops.
            IsProcessing = false;
            OnBroken?.Invoke(this);
        }

        public void ExitInteraction()
        {
            // A second call does nothing.
            if (_interaction == null) return;

            User.ExitStage();
            User = null;

            var interaction = _interaction;
            // Cleared before FinishInteraction runs, so the stage is already selectable again and
            // a reentrant call returns at once.
            _interaction = null;
            interaction.FinishInteraction();
        }

        private void Tick()
        {
            if (IsProcessing) OnTick();
        }

        protected abstract void OnInitialized();
        protected abstract void OnDisposed();
        protected abstract void OnProcess();
        protected abstract void OnTick();

        protected virtual void OnExitProcess()
        {
        }
    }

    public interface IWorkStationUserObjectManager : ILogicManager<IObjectContainer>
    {
        IWorkStationStageManager Stage { get; }

        /// <summary>
        /// Invoked with the new stage (null when the user leaves).
        /// </summary>
        event Action<IWorkStationStageManager> OnStageChanged;

        void EnterStage(IWorkStationStageManager p_stage);
        void ExitStage();
        void PlayActionAnimation();
    }

    public interface IWorkStationUserPlayerManager : IWorkStationUserObjectManager
    {
        event Action OnActionAnimationEnded;
    }

    /// <summary>
    /// The player as a work station user; its action animation lasts a set time.
    /// </summary>
    public class WorkStationUserPlayerManager : LogicManager<IObjectContainer>, IWorkStationUserPlayerManager
    {
        /// <summary>
        /// In seconds, since the timer counts down by Time.deltaTime.
        /// </summary>
        private readonly float _actionAnimationLength;
        private IWorkStationsSceneManager _stationsManager;
        private float _animationTimer;
        private bool _isAnimating;

        public IWorkStationStageManager Stage { get; private set; }

        public event Action<IWorkStationStageManager> OnStageChanged;
        public event Action OnActionAnimationEnded;

        public WorkStationUserPlayerManager(IObjectContainer p_container, float p_actionAnimationLength) : base(p_container)
        {
            _actionAnimationLength = p_actionAnimationLength;
        }

        public void InitializeElement()
        {
            _stationsManager = Container.Scene.GetElement<IWorkStationsSceneManager>(true);
            _stationsManager.OnTick += AnimationTick;
        }

        public void DisposeElement() => _stationsManager.OnTick -= AnimationTick;

        public void EnterStage(IWorkStationStageManager p_stage)
        {
            Stage = p_stage;
            OnStageChanged?.Invoke(p_stage);
        }

        public void ExitStage()
        {
            Stage = null;
            OnStageChanged?.Invoke(null);
        }

        public void PlayActionAnimation()
        {
            // Playing again while animating restarts the timer, and the interrupted animation
            // gives no end event.
            _animationTimer = _actionAnimationLength;
            _isAnimating = true;
        }

        private void AnimationTick()
        {
            if (!_isAnimating) return;

            _animationTimer -= Time.deltaTime;
            // Ends on the first tick at or below zero. For example, 1.0 s at 0.3 s frames ends
            // after 4 ticks (1.2 s), and a length of 0 ends on the next tick.
            if (_animationTimer > 0) return;

            _isAnimating = false;
            OnActionAnimationEnded?.Invoke();
        }
    }

    public interface IWorkStationsSceneManager : ILogicManager<ISceneContainer>
    {
        /// <summary>
        /// Invoked each frame; the stages and their users tick on it.
        /// </summary>
        event Action OnTick;
    }

    public class WorkStationsSceneManager : LogicManager<ISceneContainer>, IWorkStationsSceneManager
    {
        private readonly GameObject _ticker;

        public event Action OnTick;

        public WorkStationsSceneManager(ISceneContainer p_container) : base(p_container)
        {
            // This object's Update drives OnTick every frame until DisposeElement destroys it.
            _ticker = new GameObject("Work Stations");
            // The lambda reads OnTick when it runs, so later subscribers are included.
            _ticker.AddComponent<WorkStationsTicker>().OnUpdate = () => OnTick?.Invoke();
        }

        public void DisposeElement() => UnityEngine.Object.Destroy(_ticker);
    }

    internal class WorkStationsTicker : MonoBehaviour
    {
        internal Action OnUpdate;

        private void Update() => OnUpdate?.Invoke();
    }
}
