/*
 * Helpers shared by the tests: they build meshed objects and named materials, set private fields
 * and compare Unity values.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

static class Scene
{
    public static GameObject Meshed(string name, Transform parent, Vector3 min, Vector3 max, params string[] materials)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // Two vertices are enough for the mesh bounds to run from min to max.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { min, max } };
        go.AddComponent<MeshRenderer>().sharedMaterials = materials.Select(Material).ToArray();
        return go;
    }

    public static Material Material(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>
    /// Looks only for a non-public instance field; with a wrong name GetField returns null, so the
    /// call throws NullReferenceException.
    /// </summary>
    public static void Field(object target, string name, object value)
        => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Unity's == on Vector3, Quaternion and Color allows a small tolerance, so these pass despite
    /// float error. Failures print both values to four decimals.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"{expected:F4} != {actual:F4}");
    public static void Near(Quaternion expected, Quaternion actual) => Assert.True(expected == actual, $"{expected:F4} != {actual:F4}");
    public static void Near(Color expected, Color actual) => Assert.True(expected == actual, $"{expected:F4} != {actual:F4}");
}
