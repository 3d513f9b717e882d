/*
 * Supplies a null face mesh filter, with tracking switched off.
 */
using VelveRia;
using UnityEngine;

public static class FaceProvider
{
    public const MeshFilter Filter = null;
    public static readonly bool Tracking = false;
}
