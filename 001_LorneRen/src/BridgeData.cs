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
