/*
 * Finds face landmark points on a mesh: the ears by fixed vertex index, and the bridge by
 * combining a fixed vertex with a search for the frontmost midline vertex. Each Local method works
 * in mesh space, and its World partner transforms the result through the filter's transform.
 */
using System.Linq;
using VelveRia;
using UnityEngine;

public static class OriginLocator
{
    private const int BridgeIndex = 394;
    private const int LeftEarIndex = 1066;
    private const int RightEarIndex = 497;

    public static Vector3 WorldBridge(MeshFilter filter)
    {
        return filter.transform.TransformPoint(LocalBridge(filter.sharedMesh));
    }

    public static Vector3 LocalBridge(Mesh mesh)
    {
        var origin = mesh.vertices[BridgeIndex];
        // For example, a mesh whose bounds reach y = 0.2 searches vertices with y between 0 and
        // 0.1 that lie within 0.002 of x = 0, and takes the one with the largest z; its y is then
        // replaced by the bridge vertex's y.
        var halfHeight = mesh.bounds.max.y / 2;
        const float sagittalDistance = 0.002f;

        var nose = mesh.vertices.Where(v => v.y > 0 && v.y < halfHeight)
            .Where(v => Mathf.Abs(v.x) < sagittalDistance)
            .MaxBy(v => v.z);

        nose.y = origin.y;

        return nose;
    }

    public static Vector3 WorldLeftEar(MeshFilter filter)
    {
        return WorldPoint(filter, LeftEarIndex);
    }

    public static Vector3 LocalLeftEar(Mesh mesh)
    {
        return LocalPoint(mesh, LeftEarIndex);
    }

    public static Vector3 WorldRightEar(MeshFilter filter)
    {
        return WorldPoint(filter, RightEarIndex);
    }

    public static Vector3 LocalRightEar(Mesh mesh)
    {
        return LocalPoint(mesh, RightEarIndex);
    }

    public static Vector3 WorldPoint(MeshFilter filter, int index)
    {
        return filter.transform.TransformPoint(LocalPoint(filter.sharedMesh, index));
    }

    public static Vector3 LocalPoint(Mesh mesh, int index)
    {
        return mesh.vertices[index];
    }
}
