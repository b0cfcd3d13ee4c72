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
    const BindingFlags F = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static string Dir()
    {
        foreach (var s in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var d = new DirectoryInfo(s); s_dir == null && d != null; d = d.Parent)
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
        if (typeof(T) == typeof(TextAsset)) { var f = FilePath(path); return f == null ? null : (T)(Object)new TextAsset(File.ReadAllText(f)) { m_name = Path.GetFileName(path) }; }
        var o = LoadAsset(path);
        return o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T)) ? g.GetComponent<T>() : o as T;
    }
    public static void UnloadUnusedAssets() { }

    internal static Object LoadAsset(string path)
    {
        if (s_cache.TryGetValue(path, out var c)) return c;
        var f = FilePath(path); if (f == null) return null;
        JsonElement e;
        try { using var doc = JsonDocument.Parse(File.ReadAllText(f), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }); e = doc.RootElement.Clone(); }
        catch (JsonException x) { throw new Exception(f + ": " + x.Message); }
        if (e.TryGetProperty("type", out var ty) && !e.TryGetProperty("components", out _))
        {
            var a = (Object)Activator.CreateInstance(FindType(ty.GetString()), true);
            a.m_name = Path.GetFileName(path); s_cache[path] = a;
            foreach (var p in e.EnumerateObject()) if (p.Name != "type") Set(a, p.Name, p.Value, null, path);
            if (a is ScriptableObject) { Engine.Call(a, "Awake"); Engine.Call(a, "OnEnable"); }
            return a;
        }
        var pend = new List<(Component, JsonElement)>();
        var root = Node(e, null, pend);
        if (!e.TryGetProperty("name", out _)) root.m_name = Path.GetFileName(path);
        s_cache[path] = root;
        foreach (var (comp, ce) in pend) foreach (var p in ce.EnumerateObject()) if (p.Name != "type") Set(comp, p.Name, p.Value, root, path);
        return root;
    }
    static GameObject Node(JsonElement e, Transform parent, List<(Component, JsonElement)> pend)
    {
        GameObject g;
        if (e.TryGetProperty("prefab", out var pf))
            g = Engine.CloneTrees(new[] { LoadAsset(pf.GetString()) as GameObject ?? throw new Exception("No prefab " + pf) }, new Dictionary<Object, Object>(), true, null, false)[0];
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
    internal static Type FindType(string n)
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
                var f = t.GetField(n, F); if (f != null) { f.SetValue(o, Conv(v, f.FieldType, root)); return; }
                var p = t.GetProperty(n, F); if (p != null && p.CanWrite) { p.SetValue(o, Conv(v, p.PropertyType, root)); return; }
            }
            Debug.LogWarning($"{file}: {o.GetType().Name} has no field {n}");
        }
        catch (Exception x) { Debug.LogError($"{file}: {o.GetType().Name}.{n}: {x.GetBaseException().Message}"); }
    }
    internal static object Conv(JsonElement v, Type t, GameObject root)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        var ic = CultureInfo.InvariantCulture;
        switch (v.ValueKind)
        {
            case JsonValueKind.Null: return null;
            case JsonValueKind.String:
                var s = v.GetString();
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (s.StartsWith("#") || s.StartsWith("$")) return Ref(s, t, root);
                if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
                { var o = (Object)Activator.CreateInstance(t, true); o.m_name = s; return o; }
                return Convert.ChangeType(s, t, ic);
            case JsonValueKind.True: case JsonValueKind.False:
                return t == typeof(string) ? v.GetRawText() : Convert.ChangeType(v.GetBoolean(), t == typeof(object) ? typeof(bool) : t, ic);
            case JsonValueKind.Number:
                if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                if (t == typeof(string)) return v.GetRawText();
                return Convert.ChangeType(v.GetDouble(), t == typeof(object) ? typeof(double) : t, ic);
            case JsonValueKind.Array:
                var a = v.EnumerateArray().ToList();
                float N(int i) => i < a.Count ? (float)a[i].GetDouble() : 0;
                if (t == typeof(Vector2)) return new Vector2(N(0), N(1));
                if (t == typeof(Vector3)) return new Vector3(N(0), N(1), N(2));
                if (t == typeof(Color)) return new Color(N(0), N(1), N(2), a.Count > 3 ? N(3) : 1);
                if (t == typeof(Quaternion)) return Quaternion.Euler(N(0), N(1), N(2));
                if (typeof(UnityEvent).IsAssignableFrom(t))
                {
                    var ev = (UnityEvent)Activator.CreateInstance(t, true);
                    foreach (var x in a) ev.m_calls.Add(new PersistentCall { target = (Object)Conv(x.GetProperty("target"), typeof(Object), root), method = x.GetProperty("method").GetString(), arg = x.TryGetProperty("arg", out var ag) ? ag : default });
                    return ev;
                }
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = a.Select(x => Conv(x, et, root)).ToList();
                if (t.IsArray) { var r = Array.CreateInstance(et, a.Count); for (int i = 0; i < a.Count; i++) r.SetValue(items[i], i); return r; }
                var l = (IList)Activator.CreateInstance(t); foreach (var x in items) l.Add(x); return l;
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
        string p = ci < 0 ? s.Substring(1) : s.Substring(1, ci - 1);
        var ct = ci < 0 ? null : FindType(s.Substring(ci + 1));
        if (s[0] == '$' && t == typeof(TextAsset)) return Load<TextAsset>(p);
        Object o = s[0] == '$' ? LoadAsset(p) : (p == "" ? root?.transform : root?.transform.Find(p))?.gameObject;
        if (o is null) { Debug.LogWarning("Unresolved reference " + s); return null; }
        if (!(o is GameObject g)) return o;
        if (ct != null) return g.GetComponent(ct);
        return typeof(Component).IsAssignableFrom(t) || t.IsInterface ? g.m_comps.FirstOrDefault(t.IsInstanceOfType) : g;
    }
}
