// Test kit: serialized fields filled as a loaded scene holds them, and approximate comparisons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Xunit;

static class H
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    static FieldInfo Field(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
            if (t.GetField(name, All) is { } f) return f;
        throw new MissingFieldException(name);
    }

    public static T Set<T>(this T o, string name, object value) { Field(o.GetType(), name).SetValue(o, value); return o; }
    public static object Get(this object o, string name) => Field(o.GetType(), name).GetValue(o);
    public static void SetStatic(Type t, string name, object value) => Field(t, name).SetValue(null, value);

    /// <summary>Fills a serialized field from JSON (' for ") that names the fields as the serializer does, private ones included.</summary>
    public static T SetJson<T>(this T o, string name, string json)
        => o.Set(name, JsonConvert.DeserializeObject(json.Replace('\'', '"'), Field(o.GetType(), name).FieldType, new JsonSerializerSettings { ContractResolver = new Fields() }));

    class Fields : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type t) => t.GetFields(All & ~BindingFlags.DeclaredOnly & ~BindingFlags.Static).ToList<MemberInfo>();
        protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization s) { var p = base.CreateProperty(m, s); p.Writable = true; return p; }
    }

    public static GameObject Go(string name, Transform parent = null, Vector3 pos = default)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        return g;
    }

    /// <summary>The last of the components added in order to a new GameObject.</summary>
    public static Component With(string name, Transform parent, params Type[] types) => types.Select(Go(name, parent).AddComponent).ToArray().Last();

    public static void Near(Vector3 a, Vector3 b) => Assert.True(a == b, $"{a} != {b}");
}
