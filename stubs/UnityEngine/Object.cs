// Stand-in for the Unity engine: objects, GameObjects, components, transforms, behaviours, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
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
    public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays);
    public static void Destroy(Object obj) => Engine.s_destroy.Add(obj);
    /// <summary>
    /// The body is empty, so the object gets no special treatment, unlike Unity, which keeps such
    /// an object when another scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object obj) { }
    public static T FindObjectOfType<T>() where T : Object => Engine.All().SelectMany(g => g.m_comps).OfType<T>().FirstOrDefault();
}
public sealed class GameObject : Object
{
    internal List<Component> m_comps = new();
    internal bool m_active = true, m_dormant;
    public GameObject(string name) : this(name, false) { }
    internal GameObject(string name, bool dormant)
    {
        m_name = name; m_dormant = dormant;
        m_comps.Add(new Transform { m_go = this });
        if (!dormant) Engine.s_roots.Add(this);
    }
    public Transform transform => (Transform)m_comps[0];
    public bool activeSelf => m_active;
    internal bool activeInHierarchy => m_active && !m_dormant && !m_dead && (transform.m_parent == null || transform.m_parent.m_go.activeInHierarchy);
    public void SetActive(bool v) { bool was = activeInHierarchy; m_active = v; Engine.Changed(this, was); }
    internal Component AddRaw(Type t)
    {
        if (t.IsAssignableFrom(transform.GetType())) return transform;
        var c = (Component)Activator.CreateInstance(t, true);
        c.m_go = this;
        if (c is Transform n) // a RectTransform replaces the Transform
        {
            var o = transform; n.localPosition = o.localPosition; n.localRotation = o.localRotation;
            n.m_parent = o.m_parent; n.m_children = o.m_children;
            foreach (var ch in n.m_children) ch.m_parent = n;
            if (o.m_parent != null) o.m_parent.m_children[o.m_parent.m_children.IndexOf(o)] = n;
            m_comps[0] = n;
        }
        else m_comps.Add(c);
        return c;
    }
    public T AddComponent<T>() where T : Component { var c = AddRaw(typeof(T)); Engine.Wake(c); return (T)c; }
    public T GetComponent<T>() => m_comps.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>(bool includeInactive = false) => Engine.Tree(this, includeInactive).SelectMany(g => g.m_comps).OfType<T>().FirstOrDefault();
    public void SendMessage(string m, object arg = null) => SendMessage(m, arg, true);
    internal void SendMessage(string m, object arg, bool requireReceiver)
    {
        bool any = false;
        foreach (var c in m_comps.ToArray()) any |= Engine.Call(c, m, arg == null ? new object[0] : new[] { arg });
        if (!any && requireReceiver) Debug.LogError($"SendMessage {m} has no receiver on {name}!");
    }
}
public class Component : Object
{
    internal GameObject m_go;
    internal bool m_awoken, m_onEnabled, m_started;
    public GameObject gameObject => m_go;
    public Transform transform => m_go.transform;
    public override string name { get => m_go.name; set => m_go.name = value; }
    internal bool Live => !m_dead && m_go.activeInHierarchy;
    internal virtual string Describe() => null;
    public T GetComponent<T>() => m_go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
}
public class Behaviour : Component
{
    /// <summary>
    /// No per-behaviour enabled flag exists in this stub, so this is only the GameObject being
    /// active in the hierarchy and not destroyed. Unity also requires the behaviour itself to be
    /// enabled, and likewise it calls OnEnable and OnDisable on that flag.
    /// </summary>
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
    public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
    public void InvokeRepeating(string method, float time, float repeatRate) => Engine.s_invokes.Add(new Engine.Inv { mb = this, m = method, t = Time.time + time, rep = repeatRate });
    public void CancelInvoke(string method) => Engine.s_invokes.RemoveAll(i => i.mb == this && i.m == method);
}
public class Transform : Component
{
    internal Transform m_parent;
    internal List<Transform> m_children = new();
    public Vector3 localPosition;
    public Quaternion localRotation;
    public Vector3 position
    {
        // Scale is not modelled: world position uses only the parents' rotation and position,
        // while Unity also applies each parent's scale.
        get => m_parent == null ? localPosition : m_parent.rotation * localPosition + m_parent.position;
        set => localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
    }
    public Quaternion rotation { get => m_parent == null ? localRotation : m_parent.rotation * localRotation; set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    public Transform Find(string path) => path.Split('/').Aggregate(this, (t, n) => t?.m_children.FirstOrDefault(c => c.name == n));
    internal void Attach(Transform p)
    {
        if (m_parent != null) m_parent.m_children.Remove(this); else Engine.s_roots.Remove(m_go);
        m_parent = p;
        if (p != null) p.m_children.Add(this); else if (!m_go.m_dormant) Engine.s_roots.Add(m_go);
    }
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        var pos = position; var rot = rotation; bool was = m_go.activeInHierarchy;
        Attach(p);
        if (worldPositionStays) { position = pos; rotation = rot; }
        Engine.Changed(m_go, was);
    }
}
public class RectTransform : Transform
{
    /// <summary>
    /// Unity's RectTransform has no width or height fields and works out rect from its anchors and
    /// sizeDelta. Here rect is just these two values, 100 by 100 unless set, with x and y left at
    /// zero.
    /// </summary>
    public float width = 100, height = 100;
    public Rect rect => new() { width = width, height = height };
}
public class WaitForEndOfFrame { }
public class WaitForSeconds { internal float m_s; public WaitForSeconds(float seconds) { m_s = seconds; } }
public class WaitForSecondsRealtime : IEnumerator
{
    readonly float m_end;
    public WaitForSecondsRealtime(float seconds) { m_end = Time.realtimeSinceStartup + seconds; }
    public object Current => null;
    public bool MoveNext() => Time.realtimeSinceStartup < m_end;
    public void Reset() { }
}
public sealed class Coroutine
{
    internal MonoBehaviour m_owner;
    internal Stack<IEnumerator> m_stack = new();
    internal object m_wait;
    internal float m_until;
    internal int m_frame;
    internal bool m_done;
}
public class ScriptableObject : Object { }
public class TextAsset : Object
{
    public string text;
}
