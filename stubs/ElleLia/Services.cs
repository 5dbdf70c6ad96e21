// Small working replacement for the maker's framework ElleLia.Core: input (the UI close command), audio posting,
// statistics with modifiers, save registers, quest nodes, and ElleLia.Helpers' delegates.
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Statistics.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.Core.Input.Logic
{
    public class InputCommand
    {
        public event Action OnPerformed;

        internal void Perform() => OnPerformed?.Invoke();
    }

    public class UiInputLayout
    {
        public InputCommand ClosePanel { get; } = new();
    }

    public interface IInputSceneManager : ILogicManager<ISceneContainer>
    {
        /// <summary>
        /// Asked before a UI command runs: UI input is on while any handler says so.
        /// </summary>
        event Func<bool> EnableUiInput;

        UiInputLayout UiInputLayout { get; }
    }

    public class InputSceneManager : LogicManager<ISceneContainer>, IInputSceneManager
    {
        public event Func<bool> EnableUiInput;

        public UiInputLayout UiInputLayout { get; } = new();

        public InputSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        /// <summary>
        /// The close key was pressed.
        /// </summary>
        public void PressClosePanel()
        {
            bool uiInput = EnableUiInput?.GetInvocationList().Any(x => ((Func<bool>)x)()) ?? false;
            if (uiInput) UiInputLayout.ClosePanel.Perform();
        }
    }
}

namespace ElleLia.Core.Audio.Logic
{
    public interface ISceneAudioManager : ILogicManager<ISceneContainer>
    {
        void Post(AK.Wwise.Event p_event, GameObject p_gameObject);
    }

    public class SceneAudioManager : LogicManager<ISceneContainer>, ISceneAudioManager
    {
        public SceneAudioManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void Post(AK.Wwise.Event p_event, GameObject p_gameObject) => p_event.Post(p_gameObject);
    }
}

namespace ElleLia.Core.Statistics.Data
{
    public class StatisticModifier
    {
        public float Value { get; }
        public bool IsPercentage { get; }

        public StatisticModifier(float p_value, bool p_isPercentage)
        {
            Value = p_value;
            IsPercentage = p_isPercentage;
        }
    }

    [Serializable]
    public class InspectorStatisticReference
    {
        [SerializeField]
        private ulong _referenceID;

        public ulong ReferenceID => _referenceID;
    }
}

namespace ElleLia.Core.Statistics.Logic
{
    public interface IStatistic
    {
        float Value { get; }

        void AddModifier(StatisticModifier p_modifier);
        void RemoveModifier(StatisticModifier p_modifier);
    }

    public class Statistic : IStatistic
    {
        private readonly List<StatisticModifier> _modifiers = new();
        private readonly float _baseValue;

        public UlongID ID { get; }

        /// <summary>
        /// The base plus flat modifiers, times one plus the percentage modifiers.
        /// </summary>
        public float Value => (_baseValue + _modifiers.Where(x => !x.IsPercentage).Sum(x => x.Value)) *
                              (1 + _modifiers.Where(x => x.IsPercentage).Sum(x => x.Value));

        public Statistic(UlongID p_id, float p_baseValue)
        {
            ID = p_id;
            _baseValue = p_baseValue;
        }

        public void AddModifier(StatisticModifier p_modifier) => _modifiers.Add(p_modifier);
        public void RemoveModifier(StatisticModifier p_modifier) => _modifiers.Remove(p_modifier);
    }

    public interface IStatisticsObjectManager : ILogicManager<IObjectContainer>
    {
        IStatistic GetStatistic(UlongID p_id, bool p_required);
    }

    public class StatisticsObjectManager : LogicManager<IObjectContainer>, IStatisticsObjectManager
    {
        private readonly Dictionary<UlongID, IStatistic> _statistics;

        public StatisticsObjectManager(IObjectContainer p_container, params Statistic[] p_statistics) : base(p_container)
        {
            _statistics = p_statistics.ToDictionary(x => x.ID, x => (IStatistic)x);
        }

        public IStatistic GetStatistic(UlongID p_id, bool p_required)
        {
            if (!_statistics.TryGetValue(p_id, out IStatistic statistic) && p_required)
                Debug.LogError($"{Container.GameObject.name}: no statistic \"{p_id}\"");
            return statistic;
        }
    }
}

namespace ElleLia.Core.Save.Data
{
    /// <summary>
    /// Names one register of the save file.
    /// </summary>
    public class SaveContainerElementRefSO : ScriptableObject
    {
        [SerializeField]
        private string _guid;

        public string Guid => _guid;
    }
}

namespace ElleLia.Core.Save.Logic
{
    public interface ISaveRegisterController
    {
        void SetValue<T>(uint p_key, T p_value, bool p_overwrite = false);
    }

    public interface ILoadRegisterController
    {
        T GetValue<T>(uint p_key, bool p_required = false);
    }
}

namespace ElleLia.Core.Quests.Data
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NodeGroupAttribute : Attribute
    {
        public string Group { get; }

        public NodeGroupAttribute(string p_group)
        {
            Group = p_group;
        }
    }
}

namespace ElleLia.Core.Quests.Logic
{
    /// <summary>
    /// A step of a quest: enabled for the player, it publishes updates of its text and a process when it is done.
    /// </summary>
    public abstract class QuestNode : ScriptableObject
    {
        [SerializeField]
        private LocalizedString _description;

        public event Action<QuestNode> OnUpdate;
        public event Action<QuestNode> OnProcess;

        public string Text => string.Format(_description.GetLocalizedString(), GetLocalizedArgs());

        public void Initialize(IObjectContainer p_playerContainer) => OnInitialize(p_playerContainer);
        public void Enable(IObjectContainer p_playerContainer) => OnEnabled(p_playerContainer);
        public void Disable(IObjectContainer p_playerContainer) => OnDisabled(p_playerContainer);

        protected void PublishOnUpdate() => OnUpdate?.Invoke(this);
        protected void PublishOnProcess() => OnProcess?.Invoke(this);

        protected abstract void OnInitialize(IObjectContainer p_playerContainer);
        protected abstract void OnEnabled(IObjectContainer p_playerContainer);
        protected abstract void OnDisabled(IObjectContainer p_playerContainer);
        protected abstract object[] GetLocalizedArgs();
        protected abstract string SaveRegisterGuid();
    }
}

namespace ElleLia.Helpers
{
    public delegate bool BoolDelegate<in T>(T p_value);

    public delegate int IntDelegate<in T>(T p_value);

    public delegate float FloatDelegate();

    public static class DelegateExtensions
    {
        /// <summary>
        /// Sum of what every handler returns.
        /// </summary>
        public static float InvokeAllMembers(this FloatDelegate p_delegate) =>
            p_delegate.GetInvocationList().Sum(x => ((FloatDelegate)x)());
    }
}
