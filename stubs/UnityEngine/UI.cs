// Stand-in for the Unity engine's UI: UnityEvents, UnityEngine.UI widgets and UnityEngine.EventSystems pointer handling.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
namespace UnityEngine.Purchasing { class Ns { } }
namespace UnityEngine.Rendering { class Ns { } }
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        internal void Invoke() { if (!(target && Engine.Call(target, method))) Debug.LogError($"onClick: no method {method} on {target}"); }
    }
    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> m_calls = new();
        List<UnityAction> m_l = new();
        public void AddListener(UnityAction a) => m_l.Add(a);
        public void RemoveAllListeners() => m_l.Clear();
        public void Invoke() { foreach (var c in m_calls.ToList()) c.Invoke(); foreach (var a in m_l.ToList()) Engine.Try(() => a()); }
    }
}
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public class PointerEventData { }
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
}
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class Text : Graphic
    {
        public string text = "";
        internal override string Describe() => isActiveAndEnabled ? "\"" + text + "\"" : null;
    }
    public class Image : Graphic { public float fillAmount = 1; }
    // Pointer down and up stop at a button: they do not reach the objects above it.
    public class Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new();
        bool IsInteractable() => interactable && isActiveAndEnabled;
        /// <summary>
        /// Both handlers are empty, so pointer down and up change nothing, unlike Unity's Button,
        /// which switches into and out of its pressed state.
        /// </summary>
        public void OnPointerDown(PointerEventData d) { }
        public void OnPointerUp(PointerEventData d) { }
        public void OnPointerClick(PointerEventData d) { if (IsInteractable()) onClick.Invoke(); }
        internal override string Describe() => IsInteractable() ? "[button]" : "[button, not interactable]";
    }
}
