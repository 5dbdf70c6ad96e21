// Small working replacement for the maker's framework ElleLia.Core.Architecture: IDs, databases, the project,
// scene and object containers that hold the logic managers, and the installers that create them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElleLia.Core.Architecture.Data
{
    [Serializable]
    public struct UintID : IEquatable<UintID>
    {
        [SerializeField]
        private uint _value;

        public UintID(uint p_value)
        {
            _value = p_value;
        }

        public uint Value => _value;

        public static implicit operator UintID(uint p_value) => new(p_value);
        public static bool operator ==(UintID p_a, UintID p_b) => p_a._value == p_b._value;
        public static bool operator !=(UintID p_a, UintID p_b) => p_a._value != p_b._value;

        public bool Equals(UintID p_other) => _value == p_other._value;
        public override bool Equals(object p_other) => p_other is UintID other && Equals(other);
        public override int GetHashCode() => _value.GetHashCode();

        public string ToHex() => _value.ToString("X8");
        public override string ToString() => ToHex();
    }

    [Serializable]
    public struct UlongID : IEquatable<UlongID>
    {
        [SerializeField]
        private ulong _value;

        public UlongID(ulong p_value)
        {
            _value = p_value;
        }

        public UlongID(uint p_uint1, uint p_uint2)
        {
            _value = ((ulong)p_uint1 << 32) | p_uint2;
        }

        public ulong Value => _value;
        public uint Uint1 => (uint)(_value >> 32);
        public uint Uint2 => (uint)_value;

        public static bool operator ==(UlongID p_a, UlongID p_b) => p_a._value == p_b._value;
        public static bool operator !=(UlongID p_a, UlongID p_b) => p_a._value != p_b._value;

        public bool Equals(UlongID p_other) => _value == p_other._value;
        public override bool Equals(object p_other) => p_other is UlongID other && Equals(other);
        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString("X16");
    }

    public abstract class DatabaseElementSO : ScriptableObject
    {
        [SerializeField]
        private UintID _elementID;

        public UintID ElementID => _elementID;
        public abstract string ElementName { get; }
    }

    public abstract class DatabaseSO<T> : ScriptableObject where T : DatabaseElementSO
    {
        public abstract T[] Elements { get; set; }

        public T GetElementByID(UintID p_id, bool p_required = false)
        {
            T element = Elements.FirstOrDefault(x => x != null && x.ElementID == p_id);
            if (element == null && p_required) Debug.LogError($"{name}: no element with ID \"{p_id.ToHex()}\"");
            return element;
        }
    }

    /// <summary>
    /// What holds elements: the scene and each object.
    /// </summary>
    public interface IElementContainer
    {
        T GetElement<T>(bool p_required = false);
        void AddElement(object p_element);
    }

    public interface IObjectContainer : IElementContainer
    {
        ISceneContainer Scene { get; }
        GameObject GameObject { get; }
    }

    public interface ISceneContainer : IElementContainer
    {
        ProjectContainer Project { get; }
    }

    /// <summary>
    /// Elements in the order they were added; initialized once all are installed, disposed in that order.
    /// </summary>
    public class ElementsCollection
    {
        private readonly List<object> _elements = new();
        private readonly string _owner;

        public ElementsCollection(string p_owner)
        {
            _owner = p_owner;
        }

        public void Add(object p_element) => _elements.Add(p_element);

        public T Get<T>(bool p_required)
        {
            T element = _elements.OfType<T>().FirstOrDefault();
            if (element == null && p_required) Debug.LogError($"{_owner}: no element of type {typeof(T).Name}");
            return element;
        }

        public void Initialize()
        {
            foreach (var element in _elements.OfType<Logic.ILogicManager>().ToArray()) element.InitializeElement();
        }

        public void Dispose()
        {
            foreach (var element in _elements.OfType<Logic.ILogicManager>().ToArray()) element.DisposeElement();
        }
    }

    /// <summary>
    /// The project's databases (scriptable object assets), found by type.
    /// </summary>
    public class DatabasesContainer
    {
        private readonly List<ScriptableObject> _databases = new();

        public void Add(ScriptableObject p_database) => _databases.Add(p_database);

        public T GetElement<T>(bool p_required = false) where T : class
        {
            T database = _databases.OfType<T>().FirstOrDefault();
            if (database == null && p_required) Debug.LogError($"Project: no database of type {typeof(T).Name}");
            return database;
        }
    }

    public class ProjectContainer
    {
        public DatabasesContainer Databases { get; } = new();
        public IObjectContainer Player { get; set; }
    }

    public class SceneContainer : ISceneContainer
    {
        private readonly ElementsCollection _elements = new("Scene");
        private readonly List<ObjectContainer> _objects = new();

        public ProjectContainer Project { get; }

        public SceneContainer(ProjectContainer p_project)
        {
            Project = p_project;
        }

        public T GetElement<T>(bool p_required = false) => _elements.Get<T>(p_required);
        public void AddElement(object p_element) => _elements.Add(p_element);

        public void AddObject(ObjectContainer p_object)
        {
            p_object.Scene = this;
            _objects.Add(p_object);
        }

        /// <summary>
        /// Installs every object, then initializes the scene's elements and the objects' elements.
        /// </summary>
        public void Start()
        {
            foreach (ObjectContainer container in _objects) container.Install();
            _elements.Initialize();
            foreach (ObjectContainer container in _objects) container.Elements.Initialize();
        }

        public void Dispose()
        {
            foreach (ObjectContainer container in _objects) container.Elements.Dispose();
            _elements.Dispose();
        }
    }

    /// <summary>
    /// A scene object whose installers (components beside it) create its elements.
    /// </summary>
    public class ObjectContainer : MonoBehaviour, IObjectContainer
    {
        private ElementsCollection _elements;

        internal ElementsCollection Elements => _elements ??= new ElementsCollection(name);

        public ISceneContainer Scene { get; internal set; }
        public GameObject GameObject => gameObject;

        public T GetElement<T>(bool p_required = false) => Elements.Get<T>(p_required);
        public void AddElement(object p_element) => Elements.Add(p_element);

        internal void Install()
        {
            foreach (var installer in GetComponents<Logic.ObjectContainerInstaller>())
            {
                installer.Container = this;
                installer.Install();
            }
        }
    }

    public abstract class LogicManager<T> where T : IElementContainer
    {
        public T Container { get; }

        /// <summary>
        /// Registers the manager in its container, where it is found under each of its interfaces.
        /// </summary>
        protected LogicManager(T p_container)
        {
            Container = p_container;
            p_container.AddElement(this);
        }
    }
}

namespace ElleLia.Core.Architecture.Logic
{
    using ElleLia.Core.Architecture.Data;

    public interface ILogicManager
    {
        /// <summary>
        /// Run once every element of the container is installed.
        /// </summary>
        void InitializeElement()
        {
        }

        void DisposeElement()
        {
        }
    }

    public interface ILogicManager<out T> : ILogicManager
    {
        T Container { get; }
    }

    public abstract class ObjectContainerInstaller : MonoBehaviour
    {
        public IObjectContainer Container { get; internal set; }

        public abstract void Install();
    }
}
