// Stand-in for the Unity engine's UI: UnityEvents, UnityEngine.UI widgets and UnityEngine.EventSystems pointer handling.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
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
        public JsonElement arg;
        internal void Invoke()
        {
            var k = arg.ValueKind;
            object[] a = k == JsonValueKind.Undefined ? new object[0] : new[] { k == JsonValueKind.Number ? arg.GetDouble() : k == JsonValueKind.String ? arg.GetString() : (object)arg.GetBoolean() };
            if (!(target is GameObject g ? Engine.Call(g, method, a) || g.m_comps.Any(c => Engine.Call(c, method, a)) : target && Engine.Call(target, method, a)))
                Debug.LogError($"onClick: no method {method} on {target}");
        }
    }
    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> m_calls = new();
        List<UnityAction> m_l = new();
        public void AddListener(UnityAction a) => m_l.Add(a);
        public void RemoveListener(UnityAction a) => m_l.Remove(a);
        public void RemoveAllListeners() => m_l.Clear();
        public void Invoke() { foreach (var c in m_calls.ToList()) c.Invoke(); foreach (var a in m_l.ToList()) Engine.Try(() => a()); }
    }
}
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public class BaseEventData { public BaseEventData(EventSystem es) { } }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position;
        public GameObject pointerPress, pointerEnter;
    }
    public class UIBehaviour : MonoBehaviour { }
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
}
namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour { public Color color = Color.white; }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public string text = "";
        internal override string Describe() => isActiveAndEnabled ? "\"" + text + "\"" : null;
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public bool IsInteractable() { for (var t = transform; t != null; t = t.parent) if (t.GetComponents<CanvasGroup>().Any(g => !g.interactable)) return false; return interactable && isActiveAndEnabled; }
        public void OnPointerDown(PointerEventData d) { }
        public void OnPointerUp(PointerEventData d) { }
    }
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData d) { if (IsInteractable()) onClick.Invoke(); }
        internal override string Describe() => IsInteractable() ? "[button]" : "[button, not interactable]";
    }
}
