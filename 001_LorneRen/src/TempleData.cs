/*
 * Positions and opens the temples. ToAnchors moves them onto the frame's anchors with a small
 * outward margin. Spread then rotates them 35° about world up in mirrored directions.
 */
using UnityEngine;

public class TempleData : ItemData {
    public override bool Validate() =>
        GetComponent<MeshRenderer>() &&
        GetComponent<MeshFilter>();

    public void ToAnchors(Transform leftAnchor, Transform rightAnchor) {
        var mesh = MeshFilter.sharedMesh;
        var xOrigin = OriginLocator.LocalLeftEar(mesh).x;
        var anchorMargin = Vector3.right * 0.01f;

        // At most one offset is non-zero. Example: xOrigin 0.6 gives offsets 0 and 0.6, and
        // xOrigin -0.2 gives 0.2 and 0.
        var minOrigin = Mathf.Min(xOrigin, 0);
        var maxOrigin = Mathf.Max(xOrigin, 0);
        MoveTo(leftAnchor.position - anchorMargin, leftAnchor.forward, -minOrigin);
        MoveTo(rightAnchor.position + anchorMargin, rightAnchor.forward, maxOrigin);
    }

    public void Spread() => Spread(LeftTransform, RightTransform);

    public static void Spread(Transform left, Transform right) {
        var appliedRotation = -35.0f;
        left.RotateAround(left.position, Vector3.up, appliedRotation);
        right.RotateAround(right.position, Vector3.up, -appliedRotation);
    }
}
