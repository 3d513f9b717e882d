/*
 * Checks that a frame has a mesh renderer and a mesh filter, and makes sure it has left and right
 * temple anchors. Anchors are looked up as children by name. If either one is missing, both are
 * created at the mesh's ear points.
 */
using UnityEngine;

public class FrameData : ItemData {
    public Transform LeftTempleAnchor { get; private set; }
    public Transform RightTempleAnchor { get; private set; }

    public override bool Validate() {
        if (GetComponent<MeshRenderer>() == null)
            return false;

        var filter = GetComponent<MeshFilter>();
        if (filter == null)
            return false;

        LeftTempleAnchor = transform.Find("LeftTempleAnchor");
        RightTempleAnchor = transform.Find("RightTempleAnchor");
        // If only one anchor is found, both are still created anew, and the properties point at
        // the new ones.
        if (LeftTempleAnchor == null || RightTempleAnchor == null) {
            var mesh = filter.sharedMesh;
            var leftEarPosition = OriginLocator.LocalLeftEar(mesh);
            var rightEarPosition = OriginLocator.LocalRightEar(mesh);

            var anchor = new GameObject("LeftTempleAnchor").transform;
            anchor.SetParent(transform);
            LeftTempleAnchor = anchor;
            anchor.localPosition = leftEarPosition;
            // This sets world rotation, not local rotation. The right anchor mirrors it with +90
            // about y.
            anchor.rotation = Quaternion.Euler(90, -90, 0);
            anchor.SetAsFirstSibling();

            anchor = new GameObject("RightTempleAnchor").transform;
            anchor.SetParent(transform);
            RightTempleAnchor = anchor;
            anchor.localPosition = rightEarPosition;
            anchor.rotation = Quaternion.Euler(90, 90, 0);
            anchor.SetAsFirstSibling();
        }

        return true;
    }
}
