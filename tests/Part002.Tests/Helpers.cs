// Test helpers: serialized fields filled the way a loaded scene holds them.
using System;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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

    /// <summary>A new instance of a (possibly non-public) serializable type with the given fields.</summary>
    public static object New(Type t, params (string name, object value)[] fields)
    {
        object o = Activator.CreateInstance(t, true);
        foreach (var (n, v) in fields) Field(t, n).SetValue(o, v);
        return o;
    }

    public static GameObject Go(string name, Transform parent = null, Vector3 pos = default)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        return g;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();

    public static void Near(Vector3 a, Vector3 b, float eps = 1e-4f) => Xunit.Assert.True(Vector3.Distance(a, b) < eps, $"{a} != {b}");
    public static void Near(float a, float b, float eps = 1e-4f) => Xunit.Assert.True(Mathf.Abs(a - b) < eps, $"{a} != {b}");
}
