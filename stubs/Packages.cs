// Stand-ins for the outside packages that the Runes feature calls: TextMesh Pro (TMPro), Wwise (AK.Wwise),
// Zenject and Odin Inspector (Sirenix.OdinInspector). No audio device: posting a Wwise event logs which
// sound was posted on which object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField]
        private string _text = "";

        public string text { get => _text; set => _text = value; }
    }
}

namespace AK.Wwise
{
    [Serializable]
    public class Event
    {
        private static uint s_lastPlayingId;

        [SerializeField]
        private string _name;

        public Event()
        {
        }

        public Event(string p_name)
        {
            _name = p_name;
        }

        public string Name => _name;

        /// <summary>
        /// Posts the event on the game object; returns its playing ID.
        /// </summary>
        public uint Post(GameObject p_gameObject)
        {
            Debug.Log($"Wwise: posted \"{_name}\" on \"{p_gameObject.name}\"");
            return ++s_lastPlayingId;
        }
    }
}

namespace Sirenix.OdinInspector
{
    public class SerializedScriptableObject : ScriptableObject
    {
    }
}

namespace Zenject
{
    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    /// <summary>
    /// Holds instances; a binding builds its concrete type once, each constructor parameter filled by type from
    /// the given arguments, then from what the container holds.
    /// </summary>
    public class DiContainer
    {
        private readonly List<object> _instances;

        public DiContainer(params object[] p_instances)
        {
            _instances = new List<object>(p_instances);
        }

        public ConcreteBinder<TContract> Bind<TContract>() => new(this);

        internal object Instantiate(Type p_type, object[] p_arguments)
        {
            ConstructorInfo constructor = p_type.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
            object[] values = constructor.GetParameters()
                .Select(parameter => p_arguments.Concat(_instances).FirstOrDefault(parameter.ParameterType.IsInstanceOfType)
                                     ?? throw new InvalidOperationException($"Zenject: nothing to inject into {p_type.Name}({parameter.Name})"))
                .ToArray();
            object instance = constructor.Invoke(values);
            _instances.Add(instance);
            return instance;
        }
    }

    public class ConcreteBinder<TContract>
    {
        private readonly DiContainer _container;
        private Type _concreteType = typeof(TContract);
        private object[] _arguments = Array.Empty<object>();
        private object _single;

        internal ConcreteBinder(DiContainer p_container)
        {
            _container = p_container;
        }

        public ConcreteBinder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            _concreteType = typeof(TConcrete);
            return this;
        }

        public ConcreteBinder<TContract> AsSingle() => this;

        public ConcreteBinder<TContract> WithArguments(params object[] p_arguments)
        {
            _arguments = p_arguments;
            return this;
        }

        public void NonLazy()
        {
            _single ??= _container.Instantiate(_concreteType, _arguments);
        }
    }
}
