using UnityEngine;
using VelveRia;

public class FrameData : ItemData
{
    [SerializeField]
    private Transform _leftTempleAnchor;
    [SerializeField]
    private Transform _rightTempleAnchor;

    public Transform LeftTempleAnchor => MirrorTransform(ref _leftTempleAnchor, _rightTempleAnchor);
    public Transform RightTempleAnchor => MirrorTransform(ref _rightTempleAnchor, _leftTempleAnchor);

    private static readonly Vector3
        MirrorX = new Vector3(-1, +1, +1),
        MirrorYZ = new Vector3(+1, -1, -1)
        ;

    /// <summary>
    /// Only one anchor is needed, because the missing side is made by mirroring the other.
    /// </summary>
    public override bool Validate()
        => _leftTempleAnchor != null
        || _rightTempleAnchor != null
        ;

    private static Transform MirrorTransform(ref Transform a, Transform b)
    {
        if (a != null)
            return a;
        // The missing anchor is cloned once and cached through ref. X position is flipped, and the
        // Y and Z euler angles are negated, which mirrors the anchor across the YZ plane.
        a = b.parent.Instantiate(b);
            a.localPosition = Vector3.Scale(a.localPosition, MirrorX);
            a.localEulerAngles = Vector3.Scale(a.localEulerAngles, MirrorYZ);
        return a;
    }
}
