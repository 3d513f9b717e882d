/*
 * Validates a whole glasses model and assembles its parts. Validate checks the frame, bridge,
 * temples and lens in order and stops at the first failure. Spread relies on the temple anchors
 * that FrameData.Validate creates. It places the bridge and temples on those anchors, evens out
 * the temples' in-plane angles, and then swings them open.
 */
using UnityEngine;

public class ModelData : ItemData {
    /// <summary>
    /// The frame is validated first, so its anchors exist before the other parts are checked.
    /// </summary>
    public override bool Validate() =>
        FrameData.Validate() &&
        FrameBridgeData.Validate() &&
        TempleData.Validate() &&
        FrameLensData.Validate();

    public void Spread() {
        var frame = FrameData;
        var left = frame.LeftTempleAnchor;
        var right = frame.RightTempleAnchor;

        var bridge = BridgeData;
        var templeLeft = TempleData.LeftTransform;
        var templeRight = TempleData.RightTransform;

        bridge.MoveBetween(left, right);
        TempleData.ToAnchors(left, right);

        var origin = OriginLocator.LocalLeftEar(frame.MeshFilter.sharedMesh);
        // z is excluded from temple rotation
        var current = templeLeft.position - left.position;
        var projected = templeRight.position - right.position;
        current.z = projected.z = 0;
        // Vector2 arguments drop z, so both angles are measured in the xy plane from the left ear
        // point's direction.
        var leftAngle = Vector2.SignedAngle(origin, current);
        var rightAngle = Vector2.SignedAngle(origin, projected);
        // Equal angles stay as they are, and a small difference is pulled almost fully to the
        // average. Example: 10° and 30° give an average of 20° and a delta of -10·sin(0.174) ≈
        // -1.74, so they end at 18.26° and 21.74°.
        var diffImportance = Mathf.Clamp(Mathf.Abs(leftAngle - rightAngle) / 180.0f, 0, 1);
        var average = Mathf.LerpAngle(leftAngle, rightAngle, 0.5f);
        var delta = leftAngle - average;
        delta *= Mathf.Sin(diffImportance * Mathf.PI * 0.5f);
        templeLeft.RotateAround(left.position, Vector3.forward, average + delta - leftAngle);
        templeRight.RotateAround(right.position, Vector3.forward, average - delta - rightAngle);
        // Each call applies a further swing, so calling it twice adds it twice.
        TempleData.Spread();
    }
}
