// Stand-in for the Unity engine: Resources.Load of JSON prefabs and assets under Assets/Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
namespace UnityEngine;
public static class Resources
{
    internal static Dictionary<string, Object> s_cache = new(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, Type> s_types = new();
    static string s_dir;

    static string Dir()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); s_dir == null && d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) s_dir = Path.Combine(d.FullName, "Assets", "Resources");
        return s_dir;
    }
    static string FilePath(string path)
    {
        var d = Dir(); var parts = (path + ".json").Split('/');
        for (int i = 0; d != null && i < parts.Length; i++)
            d = (i == parts.Length - 1 ? Directory.GetFiles(d) : Directory.GetDirectories(d)).FirstOrDefault(x => string.Equals(Path.GetFileName(x), parts[i], StringComparison.OrdinalIgnoreCase));
        return d;
    }
    public static Object Load(string path) => Load<Object>(path);
    public static T Load<T>(string path) where T : Object
    {
        // Text is read only from a file named path plus ".json", so other text files give null,
        // unlike Unity, which also loads .txt, .bytes and other text files as TextAssets. A new
        // TextAsset is made on each call, and it is not cached.
        if (typeof(T) == typeof(TextAsset)) { var f = FilePath(path); return f == null ? null : (T)(Object)new TextAsset { text = File.ReadAllText(f), m_name = Path.GetFileName(path) }; }
        var o = LoadAsset(path);
        return o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T)) ? g.GetComponent<T>() : o as T;
    }

    static Object LoadAsset(string path)
    {
        if (s_cache.TryGetValue(path, out var c)) return c;
        var f = FilePath(path); if (f == null) return null;
        JsonElement e;
        try { using var doc = JsonDocument.Parse(File.ReadAllText(f)); e = doc.RootElement.Clone(); }
        catch (JsonException x) { throw new Exception(f + ": " + x.Message); }
        Object root;
        var pend = new List<(object, JsonElement)>();
        if (e.TryGetProperty("type", out var ty) && !e.TryGetProperty("components", out _))
        {
            root = (Object)Activator.CreateInstance(FindType(ty.GetString()), true);
            pend.Add((root, e));
        }
        else root = Node(e, null, pend);
        if (!e.TryGetProperty("name", out _)) root.m_name = Path.GetFileName(path);
        s_cache[path] = root;
        foreach (var (o, oe) in pend) foreach (var p in oe.EnumerateObject()) if (p.Name != "type") Set(o, p.Name, p.Value, root as GameObject, path);
        return root;
    }
    static GameObject Node(JsonElement e, Transform parent, List<(object, JsonElement)> pend)
    {
        GameObject g;
        if (e.TryGetProperty("prefab", out var pf))
            g = Engine.CloneTrees(new[] { LoadAsset(pf.GetString()) as GameObject ?? throw new Exception("No prefab " + pf) }, new())[0];
        else
        {
            g = new GameObject("GameObject", true);
            if (e.TryGetProperty("components", out var cs)) foreach (var ce in cs.EnumerateArray()) pend.Add((g.AddRaw(FindType(ce.GetProperty("type").GetString())), ce));
            if (e.TryGetProperty("children", out var ch)) foreach (var x in ch.EnumerateArray()) Node(x, g.transform, pend);
        }
        if (e.TryGetProperty("name", out var n)) g.m_name = n.GetString();
        if (e.TryGetProperty("active", out var ac)) g.m_active = ac.GetBoolean();
        if (parent != null) g.transform.Attach(parent);
        return g;
    }
    static Type FindType(string n)
    {
        if (s_types.TryGetValue(n, out var t)) return t;
        try { Assembly.Load("Game"); } catch { }
        var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "UnityEngine" || a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null).ToArray(); } }).ToList();
        t = all.FirstOrDefault(y => y.FullName == n) ?? all.FirstOrDefault(y => y.Name == n && typeof(Object).IsAssignableFrom(y)) ?? throw new Exception("Unknown type " + n);
        return s_types[n] = t;
    }
    static void Set(object o, string n, JsonElement v, GameObject root, string file)
    {
        try
        {
            foreach (var t in Engine.Chain(o.GetType()))
            {
                var f = t.GetField(n, Engine.F); if (f != null) { f.SetValue(o, Conv(v, f.FieldType, root)); return; }
                var p = t.GetProperty(n, Engine.F); if (p != null && p.CanWrite) { p.SetValue(o, Conv(v, p.PropertyType, root)); return; }
            }
            Debug.LogWarning($"{file}: {o.GetType().Name} has no field {n}");
        }
        catch (Exception x) { Debug.LogError($"{file}: {o.GetType().Name}.{n}: {x.GetBaseException().Message}"); }
    }
    internal static object MakeList(Type t, List<object> items)
    {
        if (!t.IsArray) { var l = (IList)Activator.CreateInstance(t); items.ForEach(x => l.Add(x)); return l; }
        var r = Array.CreateInstance(t.GetElementType(), items.Count);
        for (int i = 0; i < items.Count; i++) r.SetValue(items[i], i);
        return r;
    }
    static object Conv(JsonElement v, Type t, GameObject root)
    {
        var ic = CultureInfo.InvariantCulture;
        switch (v.ValueKind)
        {
            case JsonValueKind.String:
                var s = v.GetString();
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (s.StartsWith("#") || s.StartsWith("$")) return Ref(s, t, root);
                return Convert.ChangeType(s, t, ic);
            case JsonValueKind.True: case JsonValueKind.False:
                return v.GetBoolean();
            case JsonValueKind.Number:
                return Convert.ChangeType(v.GetDouble(), t == typeof(object) ? typeof(double) : t, ic);
            case JsonValueKind.Array:
                var a = v.EnumerateArray().ToList();
                float N(int i) => i < a.Count ? (float)a[i].GetDouble() : 0;
                if (t == typeof(Vector2)) return new Vector2(N(0), N(1));
                if (t == typeof(Vector3)) return new Vector3(N(0), N(1), N(2));
                if (t == typeof(Color)) return new Color(N(0), N(1), N(2), a.Count > 3 ? N(3) : 1);
                if (typeof(UnityEvent).IsAssignableFrom(t))
                {
                    var ev = (UnityEvent)Activator.CreateInstance(t, true);
                    foreach (var x in a) ev.m_calls.Add(new PersistentCall { target = (Object)Conv(x.GetProperty("target"), typeof(Object), root), method = x.GetProperty("method").GetString() });
                    return ev;
                }
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return MakeList(t, a.Select(x => Conv(x, et, root)).ToList());
            case JsonValueKind.Object:
                var obj = Activator.CreateInstance(t, true);
                foreach (var p in v.EnumerateObject()) Set(obj, p.Name, p.Value, root, "");
                return obj;
        }
        return null;
    }
    static object Ref(string s, Type t, GameObject root)
    {
        int ci = s.IndexOf(':');
        string p = s[1..(ci < 0 ? s.Length : ci)];
        Object o = s[0] == '$' ? LoadAsset(p) : (p == "" ? root?.transform : root?.transform.Find(p))?.gameObject;
        if (o is null) { Debug.LogWarning("Unresolved reference " + s); return null; }
        if (o is not GameObject g) return o;
        if (ci >= 0) { var ct = FindType(s.Substring(ci + 1)); return g.m_comps.FirstOrDefault(ct.IsInstanceOfType); }
        return typeof(Component).IsAssignableFrom(t) ? g.m_comps.FirstOrDefault(t.IsInstanceOfType) : g;
    }
}
