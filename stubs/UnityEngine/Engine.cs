// Stand-in for the Unity engine: the scene, frame loop, lifecycle messages, cloning, and the player's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
namespace UnityEngine;
public static class Engine
{
    internal class Inv { public MonoBehaviour mb; public string m; public float t, rep; }
    internal static List<GameObject> s_roots = new();
    internal static List<Coroutine> s_cos = new();
    internal static List<Inv> s_invokes = new();
    internal static List<Object> s_destroy = new();
    internal static List<Action> s_next = new();
    static float s_last = -1;
    internal const BindingFlags F = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Dictionary<(Type, string, int), MethodInfo> s_msg = new();
    static readonly Dictionary<Type, FieldInfo[]> s_ser = new();
    static readonly object Skip = new();

    internal static IEnumerable<Type> Chain(Type t) { for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) yield return t; }
    internal static IEnumerable<GameObject> Tree(GameObject g, bool inactive) =>
        g.transform.m_children.ToArray().Where(c => inactive || c.m_go.m_active).SelectMany(c => Tree(c.m_go, inactive)).Prepend(g);
    internal static IEnumerable<GameObject> All() => s_roots.ToArray().Where(r => r.m_active).SelectMany(r => Tree(r, false));
    static List<Component> Comps() => All().SelectMany(g => g.m_comps).ToList();

    // Messages are methods found by name, whatever their access.
    internal static bool Call(object o, string n, params object[] a)
    {
        if (!s_msg.TryGetValue((o.GetType(), n, a.Length), out var mi))
        {
            var ms = Chain(o.GetType()).SelectMany(b => b.GetMethods(F)).Where(m => m.Name == n && !m.IsGenericMethodDefinition).ToList();
            s_msg[(o.GetType(), n, a.Length)] = mi = ms.FirstOrDefault(m => m.GetParameters().Length == a.Length) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
        }
        if (mi == null) return false;
        Try(() => { if (mi.Invoke(o, mi.GetParameters().Length == 0 ? null : a) is IEnumerator e && o is MonoBehaviour mb) mb.StartCoroutine(e); });
        return true;
    }
    internal static void Try(Action a) { try { a(); } catch (Exception x) { Debug.LogException(x is TargetInvocationException ? x.InnerException : x); } }

    internal static void Wake(Component c)
    {
        if (c.m_dead || !c.m_go.activeInHierarchy) return;
        if (!c.m_awoken) { c.m_awoken = true; Call(c, "Awake"); }
        if (!c.m_onEnabled && c.Live) { c.m_onEnabled = true; Call(c, "OnEnable"); }
    }
    static void Sleep(Component c)
    {
        if (c.m_onEnabled) { c.m_onEnabled = false; Call(c, "OnDisable"); }
        foreach (var co in s_cos) if (co.m_owner == c) co.m_done = true;
    }
    internal static void Changed(GameObject g, bool was)
    {
        bool now = g.activeInHierarchy;
        if (was != now) foreach (var x in Tree(g, false).ToList()) foreach (var c in x.m_comps.ToArray()) if (now) Wake(c); else Sleep(c);
    }
    static void DestroyNow(Object o)
    {
        if (o is null || o.m_dead) return;
        var g = o as GameObject;
        var cs = g != null ? Tree(g, true).SelectMany(x => x.m_comps).ToList() : new List<Component> { (Component)o };
        cs.ForEach(Sleep);
        foreach (var c in cs) if (c.m_awoken) Call(c, "OnDestroy");
        if (g == null) cs[0].m_go.m_comps.Remove(cs[0]);
        else if (g.transform.m_parent != null) g.transform.m_parent.m_children.Remove(g.transform); else s_roots.Remove(g);
        foreach (var c in cs) { c.m_dead = true; if (g != null) c.m_go.m_dead = true; }
        s_invokes.RemoveAll(i => i.mb.m_dead);
    }

    // Instantiate: a fresh copy of the serialized fields; references inside the copied tree point into the copy.
    internal static Object Clone(Object o, Transform parent, bool stays)
    {
        var map = new Dictionary<Object, Object>();
        var s = o as GameObject ?? ((Component)o).m_go;
        var r = CloneTrees(new[] { s }, map)[0];
        r.m_name += "(Clone)";
        Place(r, s.transform, parent, stays);
        Activate(r);
        return map[o];
    }
    static void Activate(GameObject r) { if (r.activeInHierarchy) Changed(r, false); }
    internal static List<GameObject> CloneTrees(IList<GameObject> srcs, Dictionary<Object, Object> map)
    {
        var pairs = new List<(Component, Component)>();
        var outs = srcs.Select(s => Copy(s, null, map, pairs)).ToList();
        foreach (var (s, d) in pairs) CopyFields(s, d, map);
        return outs;
    }
    static void Place(GameObject r, Transform st, Transform parent, bool stays)
    {
        var t = r.transform;
        foreach (var x in Tree(r, true)) x.m_dormant = false;
        if (parent == null) { t.localPosition = st.position; t.localRotation = st.rotation; s_roots.Add(r); }
        else { t.Attach(parent); if (stays) { t.position = st.position; t.rotation = st.rotation; } }
    }
    static GameObject Copy(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var g = new GameObject(s.m_name, true) { m_active = s.m_active };
        map[s] = g;
        foreach (var c in s.m_comps.Where(c => !c.m_dead)) { var d = g.AddRaw(c.GetType()); map[c] = d; pairs.Add((c, d)); }
        if (parent != null) g.transform.Attach(parent);
        foreach (var ch in s.transform.m_children.Where(ch => !ch.m_dead).ToList()) Copy(ch.m_go, g.transform, map, pairs);
        return g;
    }
    static void CopyFields(object s, object d, Dictionary<Object, Object> map)
    {
        var t = s.GetType();
        if (!s_ser.TryGetValue(t, out var fs))
            s_ser[t] = fs = Chain(t).SelectMany(b => b.GetFields(F)).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)).ToArray();
        foreach (var f in fs) { var v = CV(f.GetValue(s), map); if (v != Skip) f.SetValue(d, v); }
    }
    static object CV(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        var t = v?.GetType();
        if (v == null || t.IsValueType || v is string) return v;
        if (v is IList l && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            return Resources.MakeList(t, l.Cast<object>().Select(e => CV(e, map)).Select(x => x == Skip ? null : x).ToList());
        if (t.Assembly == typeof(object).Assembly || !t.IsDefined(typeof(SerializableAttribute), false)) return Skip;
        var c = Activator.CreateInstance(t, true);
        CopyFields(v, c, map);
        return c;
    }

    // One frame: Start, FixedUpdate (2D bodies move), Update, Invoke, coroutines, end-of-frame coroutines, Destroy.
    public static void Step()
    {
        float now = Time.realtimeSinceStartup, ud = s_last < 0 ? 1 / 60f : Mathf.Min(now - s_last, 1 / 3f);
        s_last = now;
        Time.frameCount++;
        Time.deltaTime = ud * Time.timeScale; Time.time += Time.deltaTime;
        var next = s_next.ToList(); s_next.Clear();
        next.ForEach(Try);
        for (bool any = true; any;)
        {
            any = false;
            foreach (var c in Comps()) if (!c.m_started && c.Live) { c.m_started = any = true; Call(c, "Start"); }
        }
        // FixedUpdate runs once per frame here, with the same deltaTime as Update, unlike Unity,
        // which calls it on a fixed timestep zero or more times per frame.
        Phase("FixedUpdate"); Phase("Update");
        foreach (var i in s_invokes.ToList().Where(i => Time.time >= i.t))
        {
            if (!s_invokes.Contains(i)) continue;
            if (i.rep > 0) i.t += i.rep; else s_invokes.Remove(i);
            Call(i.mb, i.m);
        }
        RunCos(false);
        RunCos(true);
        Input.s_down.Clear();
        var dead = s_destroy.ToList(); s_destroy.Clear();
        dead.ForEach(DestroyNow);
    }
    static void Phase(string n) { foreach (var c in Comps()) if (c.m_started && c.Live) Call(c, n); }
    static void RunCos(bool eof)
    {
        foreach (var c in s_cos.ToList())
        {
            if (c.m_done || c.m_owner.m_dead) { c.m_done = true; s_cos.Remove(c); continue; }
            bool ready = c.m_wait switch
            {
                WaitForEndOfFrame => eof,
                _ when eof => false,
                WaitForSeconds => Time.time >= c.m_until && c.m_frame < Time.frameCount,
                _ => c.m_frame < Time.frameCount,
            };
            if (ready) Advance(c);
        }
    }
    internal static void Advance(Coroutine c)
    {
        while (!c.m_done && c.m_stack.Count > 0)
        {
            var e = c.m_stack.Peek(); bool more = false, ok = false;
            Try(() => { more = e.MoveNext(); ok = true; });
            if (!ok) break;
            if (!more) { c.m_stack.Pop(); continue; }
            if (e.Current is IEnumerator ie) { c.m_stack.Push(ie); continue; }
            c.m_wait = e.Current; c.m_frame = Time.frameCount;
            if (e.Current is WaitForSeconds w) c.m_until = Time.time + w.m_s;
            return;
        }
        c.m_done = true; s_cos.Remove(c);
    }

    // The player's side.
    public static void LoadScene(string resourcePath)
    {
        // Objects already in the scene stay, and the loaded roots are added beside them, unlike
        // Unity's single-mode SceneManager.LoadScene, which destroys every object not marked
        // DontDestroyOnLoad.
        var s = Resources.Load<GameObject>(resourcePath) ?? throw new Exception("No scene " + resourcePath);
        var srcs = s.transform.m_children.Select(t => t.m_go).ToList();
        var roots = CloneTrees(srcs, new());
        for (int i = 0; i < roots.Count; i++) Place(roots[i], srcs[i].transform, null, false);
        roots.ForEach(Activate);
    }
    public static void Run(double seconds)
    {
        double end = Time.realtimeSinceStartup + seconds;
        s_last = -1; // no game time passes between runs (the player waiting for input)
        do
        {
            float f = Time.realtimeSinceStartup;
            Step();
            double sl = 1.0 / Math.Max(Application.targetFrameRate, 30) - (Time.realtimeSinceStartup - f);
            if (sl > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(sl));
        } while (Time.realtimeSinceStartup < end);
    }
    internal static GameObject Find(string path, bool lax)
    {
        var p = path.Split('/');
        return All().FirstOrDefault(g =>
        {
            var t = g.transform;
            for (int i = p.Length - 1; i >= 0; i--, t = t.m_parent) if (t == null || t.name != p[i] && !(lax && t.name == p[i] + "(Clone)")) return false;
            return true;
        });
    }
    /// <summary>
    /// Unlike Unity's GameObject.Find, each name in the path also matches an object whose name adds
    /// "(Clone)", so "Enemy" finds "Enemy(Clone)". A path only has to match from its last name
    /// upward, so "b/c" also finds a child c of b that is not a root.
    /// </summary>
    public static GameObject Find(string nameOrPath) => Find(nameOrPath, true);
    static bool Exec<T>(string name, Action<T, PointerEventData> a)
    {
        var g = Find(name);
        for (var t = g?.transform; t != null; t = t.m_parent)
        {
            var hs = t.m_go.m_comps.Where(c => c.Live).OfType<T>().ToList();
            hs.ForEach(h => Try(() => a(h, new PointerEventData())));
            if (hs.Count > 0) break;
        }
        return g != null;
    }
    public static bool PointerDown(string name) => Exec<IPointerDownHandler>(name, (h, d) => h.OnPointerDown(d));
    public static bool PointerUp(string name) => Exec<IPointerUpHandler>(name, (h, d) => h.OnPointerUp(d));
    public static bool Tap(string name) => PointerDown(name) && PointerUp(name) && Exec<IPointerClickHandler>(name, (h, d) => h.OnPointerClick(d));
    public static void PressKey(KeyCode k) => Input.s_down.Add(k);
    public static bool Hit(string a, string b)
    {
        GameObject ga = Find(a), gb = Find(b);
        if (ga == null || gb == null) return false;
        // Neither object needs a Rigidbody2D here, and a missing Collider2D only gives a null
        // collider or a null trigger argument. Unity's physics reports contacts only between two
        // colliders, at least one of which has a Rigidbody2D.
        Collider2D ca = ga.GetComponent<Collider2D>(), cb = gb.GetComponent<Collider2D>();
        bool trig = ca?.isTrigger == true || cb?.isTrigger == true;
        Contact(ga, gb, cb, trig); Contact(gb, ga, ca, trig);
        return true;
    }
    static void Contact(GameObject self, GameObject other, Collider2D theirs, bool trig)
    {
        object arg = trig ? theirs : new Collision2D { gameObject = other, collider = theirs };
        foreach (var c in self.m_comps.ToArray()) Call(c, trig ? "OnTriggerEnter2D" : "OnCollisionEnter2D", arg);
    }
    public static void Broadcast(string method, params object[] args) { foreach (var c in Comps()) Call(c, method, args); }
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var g in All())
        {
            for (var t = g.transform.m_parent; t != null; t = t.m_parent) sb.Append("  ");
            sb.Append(g.name);
            foreach (var s in g.m_comps.Select(c => c.Describe()).Where(s => s != null)) sb.Append(' ').Append(s);
            sb.Append('\n');
        }
        return sb.ToString();
    }
    public static void Reset()
    {
        s_roots.ToList().ForEach(DestroyNow);
        s_roots.Clear(); s_cos.Clear(); s_invokes.Clear(); s_destroy.Clear(); s_next.Clear(); Input.s_down.Clear();
        Resources.s_cache.Clear(); PlayerPrefs.Reload();
        Time.timeScale = 1; s_last = -1;
    }
}
