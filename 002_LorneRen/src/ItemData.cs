/*
 * Components on item objects each report through Validate whether their serialized references are
 * assigned. ModelData and TempleData both turn a left and a right temple toward the tracked ears
 * through the shared static TempleData.Spread. They do this on Awake and again in every
 * LateUpdate, so the temples follow the face each frame. While face tracking is off, Spread
 * returns early and the temples keep their last pose.
 */
using UnityEngine;

public abstract class ItemData : MonoBehaviour
{
    public abstract bool Validate();
}

public class ModelData : ItemData
{
    [SerializeField]
    private Transform _leftTemple;
    [SerializeField]
    private Transform _rightTemple;

    public override bool Validate()
        => _leftTemple != null
        && _rightTemple != null
        ;

    private void Awake() => Spread();

    public void Spread()
    {
        if (Validate())
            TempleData.Spread(_leftTemple, _rightTemple);
    }

    private void LateUpdate() => Spread();
}

public class TempleData : ItemData
{
    [SerializeField]
    private Transform _leftTemple;
    [SerializeField]
    private Transform _rightTemple;

    public override bool Validate()
        => _leftTemple != null
        && _rightTemple != null
        ;

    private void Awake() => Spread();

    /// <summary>
    /// Snaps both temple pivots to the given world positions, then re-aims them at once instead of
    /// waiting for the next LateUpdate.
    /// </summary>
    public void ToAnchors(Transform leftAnchor, Transform rightAnchor) 
    {
        _leftTemple.position = leftAnchor.position;
        _rightTemple.position = rightAnchor.position;
        Spread();
    }

    public void Spread()
    {
        if (Validate())
            Spread(_leftTemple, _rightTemple);
    }

    private void LateUpdate() => Spread();

    public static void Spread(Transform left, Transform right)
    {
        void apply(Transform target, Vector3 ear)
        {
            target.LookAt(ear, Vector3.up);
            Vector3 angles = target.localEulerAngles;
            // Only the yaw from LookAt is kept, so the temples swing sideways without tilting.
            // Adding 180 turns each temple so its back faces the ear; for example, a yaw of 30
            // becomes 210.
            angles.x = angles.z = 0;
            angles.y += 180;
            target.localEulerAngles = angles;
        }

        if (!FaceProvider.Tracking)
            return;

        // Each temple aims at the ear on the opposite side: the right temple at WorldLeftEar and
        // the left at WorldRightEar.
        apply(right, OriginLocator.WorldLeftEar(FaceProvider.Filter));
        apply(left, OriginLocator.WorldRightEar(FaceProvider.Filter));
    }
}
