using VelveRia;
using UnityEngine;

/// <summary>
/// A bridge mesh that is positioned at the midpoint between the two frame anchors.
/// </summary>
public class BridgeData : ItemData {
    public override bool Validate() =>
        GetComponent<MeshRenderer>() != null &&
        GetComponent<MeshFilter>() != null;

    /// <summary>
    /// This is the width in parent space. For example, a scale of 2 and a bounds width of 0.05 give
    /// 0.1.
    /// </summary>
    public float Width => transform.localScale.x * Bounds.size.x;

    public void MoveBetween(Transform leftAnchor, Transform rightAnchor) => MoveTo(
        leftAnchor.position + (rightAnchor.position - leftAnchor.position) * 0.5f,
        leftAnchor.forward
    );
}

/// <summary>
/// The frame's own bridge renderer is toggled together with the separate bridge part.
/// </summary>
[RequireComponent(typeof(FrameData))]
public class FrameBridgeData : ItemData {
    private MeshRenderer[] _shows;

    /// <summary>
    /// The getter reads only the first renderer, which is the bridge part. SetBridge must be called
    /// first, or _shows is null.
    /// </summary>
    public bool ShowBridge {
        get => _shows[0].enabled && _shows[0].isVisible;
        set => _shows.ForEach(i => i.enabled = value);
    }

    public override bool Validate() =>
        GetComponent<FrameData>() != null && // Must already validated
        GetComponent<MeshRenderer>() != null &&
        GetComponent<MeshFilter>() != null;

    [ContextMenu("Set Distance")]
    public void SetDistance() => Distance = OriginLocator.LocalBridge(MeshFilter.sharedMesh);

    public void SetBridge(BridgeData bridge) {
        _shows = new[] { bridge.MeshRenderer, MeshRenderer };
        ShowBridge = false;
    }
}
