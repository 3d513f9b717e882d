/*
 * Computes fixed reference points on a frame mesh from its bounds centre. Ear points lie EarOffset
 * to either side in x, with y 0. The bridge point keeps only z. World variants transform the local
 * point through the filter's transform, except WorldBridge, which is the transform position.
 */
using UnityEngine;

public static class OriginLocator {
    private const float CenterOffset = 0;
    private const float EarOffset = 0.54f;

    #region static methods

    public static Vector3 WorldBridge(MeshFilter filter) => filter.transform.position;
    public static Vector3 LocalBridge(Mesh mesh) => new Vector3(0, 0, mesh.bounds.center.z - CenterOffset);

    public static Vector3 WorldLeftEar(MeshFilter filter) => WorldPoint(filter, 0);
    public static Vector3 LocalLeftEar(Mesh mesh) => LocalPoint(mesh, 0);

    public static Vector3 WorldRightEar(MeshFilter filter) => WorldPoint(filter, 1);
    public static Vector3 LocalRightEar(Mesh mesh) => LocalPoint(mesh, 1);

    public static Vector3 WorldPoint(MeshFilter filter, int index) => filter.transform.TransformPoint(
                                                                          LocalPoint(filter.sharedMesh, index));

    /// <summary>
    /// Index 0 adds EarOffset and any other index subtracts it. Example: centre (0.1, 0.3, 2) gives
    /// left (0.64, 0, 2) and right (-0.44, 0, 2).
    /// </summary>
    public static Vector3 LocalPoint(Mesh mesh, int index) => new Vector3(
            mesh.bounds.center.x - (index == 0 ? -EarOffset : EarOffset),
            0,
            mesh.bounds.center.z - CenterOffset
        );

    #endregion
}
