/*
 * Lets a frame swap its built-in bridge for a separate bridge piece. SetBridge hides the default
 * bridge, then shifts the left and right frame halves along X so the gap between their bridge
 * anchors equals the bridge's width. Finally, it asks the bridge to place itself between those
 * anchors. RequireComponent keeps a FrameData on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(FrameData))]
public class FrameBridgeData : ItemData
{
    [SerializeField]
    private GameObject _defaultBridge;
    [SerializeField]
    private Transform _leftFrame;
    [SerializeField]
    private Transform _leftBridgeAnchor;
    [SerializeField]
    private Transform _rightFrame;
    [SerializeField]
    private Transform _rightBridgeAnchor;
    [SerializeField]
    private float _setDistance;

    public bool ShowBridge
    {
        get => _defaultBridge.activeSelf;
        set => _defaultBridge.SetActive(value);
    }

    public override bool Validate()
        => _defaultBridge != null
        && _leftFrame != null
        && _leftBridgeAnchor != null
        && _rightFrame != null
        && _rightBridgeAnchor != null
        ;

    [ContextMenu("Set Distance")]
    public void SetDistance() => SetDistance(_setDistance);

    private void SetDistance(float distance)
    {
        // Moving the frame moves its anchor by the same amount in the parent's space, so the frame
        // shifts by the gap between the anchor's current x and distance*scale. For example,
        // distance 0.02 puts the left anchor at x = -0.01 and the right at +0.01, leaving Y and Z
        // unchanged.
        void set(Transform frame, Transform anchor, float scale)
        {
            Vector3 v = frame.localPosition;
            Vector3 w = frame.parent.InverseTransformPoint(anchor.position);
            v.x = v.x - w.x + distance * scale;
            frame.localPosition = v;
        }
        set(_leftFrame, _leftBridgeAnchor, -0.5f);
        set(_rightFrame, _rightBridgeAnchor, +0.5f);
    }

    public void SetBridge(BridgeData bridge)
    {
        // The frames are moved before MoveBetween because the bridge reads the anchors' final
        // world positions and rotations.
        ShowBridge = false;
        SetDistance(bridge.Width);
        bridge.MoveBetween(_leftBridgeAnchor, _rightBridgeAnchor);
    }
}
