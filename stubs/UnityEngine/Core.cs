// Stand-in for the Unity engine's core (UnityEngine): a plain scene graph of game objects and components,
// with no renderer, physics or audio device. Time moves only through EngineLoop.Step, which the host calls
// once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Destruction happens at once here: a game object is detached, deactivated and its
        /// behaviours stop updating. Unity instead defers Destroy until after the current frame's
        /// updates.
        /// </summary>
        public static void Destroy(Object p_object)
        {
            if (p_object is GameObject gameObject) gameObject.DestroyHierarchy();
            else if (p_object is Component component) component.gameObject.RemoveComponent(component);
        }

        /// <summary>
        /// Clones the original's hierarchy with its components under the parent: public and serialized fields
        /// are copied, references into the cloned hierarchy point at the clones.
        /// </summary>
        public static T Instantiate<T>(T p_original, Transform p_parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = p_original as GameObject ?? ((Component)(Object)p_original).gameObject;
            // The clone keeps the source's name, unlike Unity, which appends "(Clone)".
            GameObject clone = source.CloneHierarchy(map);
            clone.transform.SetParent(p_parent);

            foreach (var pair in map)
                if (pair.Key is Component original && original is not Transform)
                    CopySerializedFields(original, pair.Value, map);

            return (T)map[p_original];
        }

        private static void CopySerializedFields(object p_from, object p_to, Dictionary<Object, Object> p_map)
        {
            for (Type type = p_from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                           BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute)) : field.IsDefined(typeof(SerializeField));
                    if (serialized) field.SetValue(p_to, Remap(field.GetValue(p_from), p_map));
                }
            }
        }

        private static object Remap(object p_value, Dictionary<Object, Object> p_map)
        {
            if (p_value is Object obj) return p_map.TryGetValue(obj, out Object clone) ? clone : obj;
            if (p_value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), p_map), i);
                return copy;
            }
            // Lists, other collections and serializable class instances are shared with the
            // original here, while Unity's Instantiate gives the clone its own copies. Only
            // references to Objects, and arrays of them, are remapped.
            return p_value;
        }

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new();
        private bool _activeSelf = true;

        public int layer;
        public string tag = "Untagged";

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// A new game object; a RectTransform among the components replaces its Transform, as in Unity.
        /// </summary>
        public GameObject(string p_name = "GameObject", params Type[] p_components)
        {
            name = p_name;
            transform = (Transform)AddComponent(p_components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in p_components.Where(x => !typeof(Transform).IsAssignableFrom(x))) AddComponent(type);
        }

        /// <summary>
        /// Only the flag changes; Unity would also call OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool p_value) => _activeSelf = p_value;

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) => transform.GetComponentsInChildren<T>(p_includeInactive);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type p_type)
        {
            var component = (Component)Activator.CreateInstance(p_type, true);
            component.gameObject = this;
            _components.Add(component);
            // No Awake, OnEnable or Start is called, as Unity would do; EngineLoop only ever calls
            // Update.
            if (component is MonoBehaviour behaviour) EngineLoop.Register(behaviour);
            return component;
        }

        internal void RemoveComponent(Component p_component)
        {
            _components.Remove(p_component);
            if (p_component is MonoBehaviour behaviour) EngineLoop.Unregister(behaviour);
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> p_map)
        {
            var clone = new GameObject(name, transform.GetType()) { layer = layer, tag = tag, _activeSelf = _activeSelf };
            p_map[this] = clone;
            foreach (Component component in _components)
            {
                p_map[component] = component is Transform ? clone.transform : clone.AddComponent(component.GetType());
            }
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.CloneHierarchy(p_map).transform.SetParent(clone.transform);
            return clone;
        }

        internal void DestroyHierarchy()
        {
            transform.SetParent(null);
            _activeSelf = false;
            foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
                foreach (var behaviour in child.gameObject.GetComponents<MonoBehaviour>()) EngineLoop.Unregister(behaviour);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) => transform.GetComponentsInChildren<T>(p_includeInactive);
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new();

        public Transform parent { get; private set; }
        public int childCount => _children.Count;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform GetChild(int p_index) => _children[p_index];

        public void SetParent(Transform p_parent)
        {
            parent?._children.Remove(this);
            parent = p_parent;
            p_parent?._children.Add(this);
        }

        /// <summary>
        /// Components of this object and its children, depth first; inactive objects are skipped unless included.
        /// </summary>
        public new T[] GetComponentsInChildren<T>(bool p_includeInactive = false)
        {
            var result = new List<T>();
            if (p_includeInactive || gameObject.activeInHierarchy) Collect(this, result, p_includeInactive);
            return result.ToArray();
        }

        private static void Collect<T>(Transform p_transform, List<T> p_result, bool p_includeInactive)
        {
            p_result.AddRange(p_transform.gameObject.GetComponents<T>());
            foreach (Transform child in p_transform._children)
                if (p_includeInactive || child.gameObject.activeSelf) Collect(child, p_result, p_includeInactive);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class Sprite : Object
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_cameras = new();

        public Camera() => s_cameras.Add(this);

        /// <summary>
        /// The first enabled camera tagged "MainCamera" in an active object.
        /// </summary>
        public static Camera main => s_cameras.FirstOrDefault(x => x.enabled && x.gameObject.tag == "MainCamera" && x.gameObject.activeInHierarchy);
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float p_r, float p_g, float p_b, float p_a = 1f)
        {
            r = p_r; g = p_g; b = p_b; a = p_a;
        }

        public static Color white => new(1f, 1f, 1f);

        public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float p_x, float p_y, float p_z)
        {
            x = p_x; y = p_y; z = p_z;
        }

        public static Vector3 zero => new(0f, 0f, 0f);

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new() { w = 1f };
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public static class LayerMask
    {
        private static readonly string[] s_builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only these built-in names resolve; any other layer gives -1, even one that a Unity
        /// project defines.
        /// </summary>
        public static int NameToLayer(string p_layerName) => Array.IndexOf(s_builtInLayers, p_layerName);
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string p_condition, string p_stackTrace, LogType p_type);

        public static event LogCallback logMessageReceived;

        internal static void Log(object p_message, LogType p_type)
        {
            Console.Error.WriteLine($"[{p_type}] {p_message}");
            // Listeners get an empty stack trace here, where Unity passes the real one.
            logMessageReceived?.Invoke(p_message?.ToString(), "", p_type);
        }
    }

    public static class Debug
    {
        public static void Log(object p_message) => Application.Log(p_message, LogType.Log);
        public static void LogError(object p_message) => Application.Log(p_message, LogType.Error);
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// The host's frame step: what Unity's player loop runs once a frame (Time, then every active MonoBehaviour's Update).
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> s_behaviours = new();

        internal static void Register(MonoBehaviour p_behaviour) => s_behaviours.Add(p_behaviour);
        internal static void Unregister(MonoBehaviour p_behaviour) => s_behaviours.Remove(p_behaviour);

        public static void Step(float p_deltaTime)
        {
            Time.deltaTime = p_deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (!behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                behaviour.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    Type.EmptyTypes)?.Invoke(behaviour, null);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}
