// Stand-ins for Unity's packages that the Runes feature calls: UnityEngine.UI (uGUI), UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.Localization and UnityEngine.Analytics. Plain components with no
// renderer; a localized string holds its one locale's text.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new();

        public void AddListener(UnityAction p_call) => _listeners.Add(p_call);
        public void RemoveListener(UnityAction p_call) => _listeners.Remove(p_call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData p_eventData);
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        [SerializeField]
        private bool _interactable = true;

        public bool interactable { get => _interactable; set => _interactable = value; }
        public ButtonClickedEvent onClick { get; } = new();

        /// <summary>
        /// A click invokes onClick only when the button is interactable and active.
        /// </summary>
        public void OnPointerClick(PointerEventData p_eventData)
        {
            // Fires for any pointer button, unlike uGUI, which ignores all but the left one and
            // also checks parent canvas groups for interactability.
            if (_interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing = 1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Places the active children of every horizontal layout group under the rect one after another.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform p_layoutRoot)
        {
            foreach (HorizontalLayoutGroup group in p_layoutRoot.GetComponentsInChildren<HorizontalLayoutGroup>())
            {
                // Each active child sits spacing further along x whatever its width, unlike uGUI,
                // which places children by their sizes, padding and spacing.
                float x = 0f;
                for (int i = 0; i < group.transform.childCount; i++)
                {
                    Transform child = group.transform.GetChild(i);
                    if (!child.gameObject.activeSelf) continue;
                    child.localPosition = new Vector3(x, child.localPosition.y, child.localPosition.z);
                    x += group.spacing;
                }
            }
        }
    }
}

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        [SerializeField]
        private string _text;

        public LocalizedString()
        {
        }

        public LocalizedString(string p_text)
        {
            _text = p_text;
        }

        public bool IsEmpty => string.IsNullOrEmpty(_text);

        public string GetLocalizedString() => _text;
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender
    {
        Male,
        Female,
        Unknown
    }
}
