using UnityEngine;

/// <summary>
/// One part of a glasses model, found on the object that holds its mesh. The other parts of the
/// model are looked up under this object, so the model root sees all of them.
/// </summary>
public abstract class ItemData : MonoBehaviour {
    public abstract bool Validate();

    /// <summary>
    /// The bridge point of the mesh, stored by "Set Distance".
    /// </summary>
    public Vector3 Distance;

    public MeshFilter MeshFilter => GetComponent<MeshFilter>();
    public MeshRenderer MeshRenderer => GetComponent<MeshRenderer>();
    public Bounds Bounds => MeshFilter.sharedMesh.bounds;
    public Transform ItemTransform => transform;

    /// <summary>
    /// A two-sided part (the temples) is its left piece, and the right piece is the sibling
    /// "Temple_R".
    /// </summary>
    public Transform LeftTransform => ItemTransform;
    public Transform RightTransform => ItemTransform.parent.Find("Temple_R");

    public FrameData FrameData => GetComponentInChildren<FrameData>();
    public BridgeData BridgeData => GetComponentInChildren<BridgeData>();
    public TempleData TempleData => GetComponentInChildren<TempleData>();
    public FrameBridgeData FrameBridgeData => GetComponentInChildren<FrameBridgeData>();
    public FrameLensData FrameLensData => GetComponentInChildren<FrameLensData>();

    public void MoveTo(Vector3 position, Vector3 forward) => MoveTo(ItemTransform, position, forward, 0);

    /// <summary>
    /// Moves the piece on the position's side (the left ear is on +x, as OriginLocator puts it) and
    /// shifts it by offset along its own x.
    /// </summary>
    public void MoveTo(Vector3 position, Vector3 forward, float offset) => MoveTo(
        ItemTransform.parent.InverseTransformPoint(position).x >= 0 ? LeftTransform : RightTransform,
        position, forward, offset);

    private static void MoveTo(Transform target, Vector3 position, Vector3 forward, float offset) {
        target.rotation = Quaternion.LookRotation(forward);
        target.position = position + target.right * offset;
    }

    /// <summary>
    /// The object under root (root included) that carries the renderer, or null.
    /// </summary>
    protected Transform LocateTarget(Transform root) {
        var renderer = root.GetComponentInChildren<MeshRenderer>();
        return renderer == null ? null : renderer.transform;
    }
}
