/*
 * Pairs a frame's bridge mesh with a separate bridge renderer so that both can be shown or hidden
 * together. SetBridge must run before ShowBridge is used, because it fills the renderer pair and
 * hides both renderers.
 */
using VelveRia;
using UnityEngine;

[RequireComponent(typeof(FrameData))]
public class FrameBridgeData : ItemData {
    private MeshRenderer[] _shows;

    public bool ShowBridge {
        // Reads only the first renderer, the bridge's, and requires it to be both enabled and
        // visible to a camera.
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
