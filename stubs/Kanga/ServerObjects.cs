// Stand-in for the maker's backend SDK: server documents filled from JSON through AddMapping.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Kanga;

public class ServerObjectBase
{
    private Dictionary<string, (FieldInfo field, bool required)> m_mappings;

    protected virtual void AddMappings() { }

    protected void AddMapping<T>(string key, Expression<Func<T>> field, bool required) =>
        m_mappings[key] = ((FieldInfo)((MemberExpression)field.Body).Member, required);

    internal void Fill(JsonElement json)
    {
        if (m_mappings == null) { m_mappings = new(); AddMappings(); }
        foreach (var (key, (field, required)) in m_mappings)
        {
            if (json.TryGetProperty(key, out JsonElement v)) field.SetValue(this, Read(v, field.FieldType));
            else if (required) Debug.LogWarning("[Kanga] " + GetType().Name + " misses " + key);
        }
    }

    // Nested server objects and arrays are filled here, plain values by the JSON reader.
    private static object Read(JsonElement v, Type t)
    {
        if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
        if (t.IsArray)
        {
            Array a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
            int i = 0;
            foreach (JsonElement x in v.EnumerateArray()) a.SetValue(Read(x, t.GetElementType()), i++);
            return a;
        }
        if (!typeof(ServerObjectBase).IsAssignableFrom(t)) return v.Deserialize(t);
        var o = (ServerObjectBase)Activator.CreateInstance(t);
        o.Fill(v);
        return o;
    }
}

// A top-level server document; sorting keeps the order in which the server sent them.
public class ServerObjectDocument : ServerObjectBase, IComparable
{
    private static long s_nextOrder;

    public string objectID;
    internal long m_order;
    internal JsonElement m_json;

    internal void Map(JsonElement json)
    {
        m_order = ++s_nextOrder;
        m_json = json;
        objectID = json.TryGetProperty("id", out JsonElement id) ? id.GetString() : null;
        Fill(json);
    }

    public int CompareTo(object other) => m_order.CompareTo(((ServerObjectDocument)other).m_order);
}

public static class ServerObjectFactory
{
    private static readonly Dictionary<string, Type> s_types = new();

    public static void RegisterType<T>(string typeName) where T : ServerObjectDocument, new() => s_types[typeName] = typeof(T);

    internal static ServerObjectDocument Create(string typeName) =>
        typeName != null && s_types.TryGetValue(typeName, out Type t) ? (ServerObjectDocument)Activator.CreateInstance(t) : null;
}
