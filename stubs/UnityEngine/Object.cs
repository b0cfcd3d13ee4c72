// Stand-in for the Unity engine: objects, GameObjects, components, transforms, behaviours, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public class Object
{
    internal bool m_dead;
    internal string m_name = "";
    public virtual string name { get => m_name; set => m_name = value; }
    static bool Alive(Object o) => !(o is null) && !o.m_dead;
    public static bool operator ==(Object a, Object b) => Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name + " (" + GetType().Name + ")";
    public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
    {
        var r = Instantiate(original, parent, true);
        var t = (r as GameObject)?.transform ?? (r as Component)?.transform;
        if (t != null) { t.position = position; t.rotation = rotation; }
        return r;
    }
    public static void Destroy(Object obj, float t = 0) { if (!(obj is null)) Engine.s_destroy.Add((obj, Time.time + t)); }
    public static void DontDestroyOnLoad(Object obj) { }
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.All().SelectMany(g => g.m_comps).OfType<T>().ToArray();
}
public sealed class GameObject : Object
{
    internal List<Component> m_comps = new();
    internal bool m_active = true, m_dormant;
    public GameObject(string name = "New Game Object") : this(name, false) { }
    internal GameObject(string name, bool dormant)
    {
        m_name = name; m_dormant = dormant;
        m_comps.Add(new Transform { m_go = this });
        if (!dormant) Engine.s_roots.Add(this);
    }
    public Transform transform => (Transform)m_comps[0];
    public GameObject gameObject => this;
    public bool activeSelf => m_active;
    public bool activeInHierarchy => m_active && !m_dormant && !m_dead && (transform.m_parent == null || transform.m_parent.m_go.activeInHierarchy);
    public void SetActive(bool v)
    {
        bool was = activeInHierarchy; m_active = v;
        Engine.Changed(this, was);
    }
    internal Component AddRaw(Type t)
    {
        if (t.IsAssignableFrom(transform.GetType())) return transform;
        var c = (Component)Activator.CreateInstance(t, true);
        c.m_go = this;
        if (c is Transform n) // a RectTransform replaces the Transform
        {
            var o = transform; n.localPosition = o.localPosition; n.localRotation = o.localRotation; n.localScale = o.localScale;
            n.m_parent = o.m_parent; n.m_children = o.m_children;
            foreach (var ch in n.m_children) ch.m_parent = n;
            if (o.m_parent != null) o.m_parent.m_children[o.m_parent.m_children.IndexOf(o)] = n;
            m_comps[0] = n;
        }
        else m_comps.Add(c);
        return c;
    }
    public Component AddComponent(Type t) { var c = AddRaw(t); Engine.Wake(c); return c; }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public T GetComponent<T>() => m_comps.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type t) => m_comps.FirstOrDefault(t.IsInstanceOfType);
    public T[] GetComponents<T>() => m_comps.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Engine.Tree(this, includeInactive).SelectMany(g => g.m_comps).OfType<T>().ToArray();
    public T GetComponentInParent<T>() => transform.m_parent == null || GetComponent<T>() != null ? GetComponent<T>() : transform.m_parent.m_go.GetComponentInParent<T>();
    public static GameObject Find(string name) => Engine.Find(name, false);
    public void SendMessage(string m, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
    {
        bool any = false;
        foreach (var c in m_comps.ToArray()) any |= Engine.Call(c, m, arg == null ? new object[0] : new[] { arg });
        if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {m} has no receiver on {name}!");
    }
}
public class Component : Object
{
    internal GameObject m_go;
    internal bool m_awoken, m_onEnabled, m_started;
    public GameObject gameObject => m_go;
    public Transform transform => m_go.transform;
    public override string name { get => m_go.name; set => m_go.name = value; }
    internal virtual bool Live => !m_dead && m_go.activeInHierarchy;
    internal virtual string Describe() => null;
    public T GetComponent<T>() => m_go.GetComponent<T>();
    public Component GetComponent(Type t) => m_go.GetComponent(t);
    public T[] GetComponents<T>() => m_go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
    public void SendMessage(string m, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => m_go.SendMessage(m, arg, o);
}
public class Behaviour : Component
{
    internal bool m_enabled = true;
    public bool enabled
    {
        get => m_enabled;
        set { if (m_enabled == value) return; m_enabled = value; if (value) Engine.Wake(this); else Engine.Sleep(this, false); }
    }
    internal override bool Live => m_enabled && base.Live;
    public bool isActiveAndEnabled => Live;
}
public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!m_go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!"); return null; }
        var c = new Coroutine { m_owner = this };
        c.m_stack.Push(routine); Engine.s_cos.Add(c); Engine.Advance(c);
        return c;
    }
    public void StopCoroutine(Coroutine c) { if (c != null) c.m_done = true; }
    public void StopCoroutine(IEnumerator e) { foreach (var c in Engine.s_cos) if (c.m_stack.Contains(e)) c.m_done = true; }
    public void StopAllCoroutines() { foreach (var c in Engine.s_cos) if (c.m_owner == this) c.m_done = true; }
    public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
    public void InvokeRepeating(string method, float time, float repeatRate) => Engine.s_invokes.Add(new Engine.Inv { mb = this, m = method, t = Time.time + time, rep = repeatRate });
    public void CancelInvoke(string method = null) => Engine.s_invokes.RemoveAll(i => i.mb == this && (method == null || i.m == method));
    public bool IsInvoking(string method = null) => Engine.s_invokes.Any(i => i.mb == this && (method == null || i.m == method));
}
public class Transform : Component, IEnumerable
{
    internal Transform m_parent;
    internal List<Transform> m_children = new();
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent { get => m_parent; set => SetParent(value, true); }
    public int childCount => m_children.Count;
    public Transform GetChild(int i) => m_children[i];
    public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);
    public Vector3 position { get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
    public Quaternion rotation { get => m_parent == null ? localRotation : m_parent.rotation * localRotation; set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
    public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), Inv(lossyScale));
    static Vector3 Inv(Vector3 s) => new(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
    public void Translate(Vector3 v) => position += rotation * v;
    public void Translate(float x, float y, float z = 0) => Translate(new Vector3(x, y, z));
    public void Rotate(Vector3 e) => localRotation *= Quaternion.Euler(e);
    public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    public Transform Find(string path) => path.Split('/').Aggregate(this, (t, n) => t?.m_children.FirstOrDefault(c => c.name == n));
    internal void Attach(Transform p)
    {
        if (m_parent != null) m_parent.m_children.Remove(this); else Engine.s_roots.Remove(m_go);
        m_parent = p;
        if (p != null) p.m_children.Add(this); else if (!m_go.m_dormant) Engine.s_roots.Add(m_go);
    }
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        var pos = position; var rot = rotation; var sc = lossyScale; bool was = m_go.activeInHierarchy;
        Attach(p);
        if (worldPositionStays) { position = pos; rotation = rot; localScale = p == null ? sc : Vector3.Scale(sc, Inv(p.lossyScale)); }
        Engine.Changed(m_go, was);
    }
}
public class RectTransform : Transform
{
    public float width = 100, height = 100;
    public Rect rect => new(-width / 2, -height / 2, width, height);
}
public class YieldInstruction { }
public class WaitForEndOfFrame : YieldInstruction { }
public class WaitForSeconds : YieldInstruction { internal float m_s; public WaitForSeconds(float seconds) { m_s = seconds; } }
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public void Reset() { }
}
public class WaitForSecondsRealtime : CustomYieldInstruction
{
    float m_end;
    public WaitForSecondsRealtime(float s) { m_end = Time.realtimeSinceStartup + s; }
    public override bool keepWaiting => Time.realtimeSinceStartup < m_end;
}
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_owner;
    internal Stack<IEnumerator> m_stack = new();
    internal object m_wait;
    internal float m_until;
    internal int m_frame;
    internal bool m_done;
}
public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject
    {
        var o = (T)Activator.CreateInstance(typeof(T), true);
        Engine.Call(o, "Awake"); Engine.Call(o, "OnEnable");
        return o;
    }
}
public class TextAsset : Object
{
    public string text;
    public TextAsset(string text = "") { this.text = text; }
}
