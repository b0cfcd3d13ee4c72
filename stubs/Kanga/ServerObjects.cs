// Stand-in for the maker's backend SDK: server documents filled from JSON through AddMapping.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Kanga;

public class ServerObjectBase
{
    private Dictionary<string, (FieldInfo field, bool required)> m_mappings;

    protected virtual void AddMappings()
    {
    }

    protected void AddMapping<T>(string key, Expression<Func<T>> field, bool required)
    {
        m_mappings[key] = ((FieldInfo)((MemberExpression)field.Body).Member, required);
    }

    internal void Fill(JsonElement json)
    {
        if (m_mappings == null)
        {
            m_mappings = new Dictionary<string, (FieldInfo, bool)>();
            AddMappings();
        }
        foreach (var m in m_mappings)
        {
            if (json.TryGetProperty(m.Key, out JsonElement value))
            {
                m.Value.field.SetValue(this, Read(value, m.Value.field.FieldType));
            }
            else if (m.Value.required)
            {
                Debug.LogWarning("[Kanga] " + GetType().Name + " misses " + m.Key);
            }
        }
    }

    private static object Read(JsonElement v, Type t)
    {
        if (v.ValueKind == JsonValueKind.Null)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
        if (t == typeof(string))
        {
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }
        if (t == typeof(bool))
        {
            return v.GetBoolean();
        }
        if (t.IsArray)
        {
            Type e = t.GetElementType();
            Array a = Array.CreateInstance(e, v.GetArrayLength());
            int i = 0;
            foreach (JsonElement x in v.EnumerateArray())
            {
                a.SetValue(Read(x, e), i++);
            }
            return a;
        }
        if (typeof(ServerObjectBase).IsAssignableFrom(t))
        {
            ServerObjectBase o = (ServerObjectBase)Activator.CreateInstance(t);
            o.Fill(v);
            return o;
        }
        object n = v.TryGetInt64(out long l) ? l : v.GetDouble();
        return Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// A top-level server document. Sorting keeps the order in which the server sent them.
/// </summary>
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

    public int CompareTo(object other)
    {
        return m_order.CompareTo(((ServerObjectDocument)other).m_order);
    }
}

public static class ServerObjectFactory
{
    private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

    public static void RegisterType<T>(string typeName) where T : ServerObjectDocument, new()
    {
        s_types[typeName] = typeof(T);
    }

    internal static ServerObjectDocument Create(string typeName)
    {
        return typeName != null && s_types.TryGetValue(typeName, out Type t) ? (ServerObjectDocument)Activator.CreateInstance(t) : null;
    }
}
