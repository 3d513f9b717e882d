/*
 * Bridge piece that measures the gap between its own two anchors and places itself so those
 * anchors meet a pair of target anchors.
 */
using UnityEngine;

public class BridgeData : ItemData
{
    [SerializeField]
    private Transform _leftAnchor;
    [SerializeField]
    private Transform _rightAnchor;

    public override bool Validate()
        => _leftAnchor != null
        && _rightAnchor != null
        ;

    public float Width => Vector3.Distance(_leftAnchor.position, _rightAnchor.position);

    public void MoveBetween(Transform leftAnchor, Transform rightAnchor)
    {
        // Resetting to identity first makes the own anchors' world rotations equal to their
        // rotation relative to this root, so a and b are the root rotations that align each
        // anchor; the bridge takes their midpoint.
        transform.rotation = Quaternion.identity;

        Quaternion a = leftAnchor.rotation * Quaternion.Inverse(_leftAnchor.rotation);
        Quaternion b = rightAnchor.rotation * Quaternion.Inverse(_rightAnchor.rotation);
        transform.rotation = Quaternion.Lerp(a, b, 0.5f);

        // With the root at zero, each own anchor's position is its offset, so v and w are the root
        // positions that land each anchor on its target; averaging splits any width mismatch
        // between the two sides.
        transform.position = Vector3.zero;
        Vector3 v = leftAnchor.position - _leftAnchor.position;
        Vector3 w = rightAnchor.position - _rightAnchor.position;
        transform.position = (v + w) / 2;
    }
}
