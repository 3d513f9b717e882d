/*
 * Drives a rig of guide transforms around a face mesh: the bridge, left and right sides, lens
 * markers and paired guides for pantoscopic tilt and wrap. Each property setter stores its value
 * and at once rotates, moves, scales or shows the matching transforms, so getters return the last
 * value set rather than reading the transforms. Prepare places the bridge, which Origin then
 * reports in world space.
 */
using VelveRia;
using UnityEngine;

public class FaceOffset : MonoBehaviour
{
    [SerializeField] private MeshFilter _filter;

    [Space] [SerializeField] private Transform _bridge;

    [Space] [SerializeField] private Transform _leftSide;
    [SerializeField] private Transform _rightSide;

    [Space] [SerializeField] private Transform _pantoscopicIn;
    [SerializeField] private Transform _pantoscopicOut;

    [Space] [SerializeField] private Transform _wrapTop;
    [SerializeField] private Transform _wrapBottom;

    [Space] [SerializeField] private Transform _lensLeft;
    [SerializeField] private Transform _lensRight;

    /// <summary>
    /// Starts as (20, 15, 0), since the Vector2 converts to a Vector3 with z = 0; it does not reach
    /// the lenses until the LensGapTopDepth setter runs.
    /// </summary>
    private Vector3 _lensGapTopDepth = new Vector2(20f, 15f);

    public Guide ShownGuide
    {
        // Only the guide pair matching the value is shown; Guide.None hides all six guide
        // transforms.
        set
        {
            _pantoscopicIn.gameObject.SetActive(value == Guide.Pantoscopic);
            _pantoscopicOut.gameObject.SetActive(value == Guide.Pantoscopic);

            _wrapTop.gameObject.SetActive(value == Guide.Wrap);
            _wrapBottom.gameObject.SetActive(value == Guide.Wrap);

            _lensLeft.gameObject.SetActive(value == Guide.Lens);
            _lensRight.gameObject.SetActive(value == Guide.Lens);
        }
    }

    private float _pantoscopicTilt;

    public float PantoscopicTilt
    {
        get => _pantoscopicTilt;
        set
        {
            _pantoscopicTilt = value;
            // Reading the current world angles first keeps the y rotation set by WrapAngle; only x
            // changes, by the same amount on both sides.
            var leftRotation = _leftSide.eulerAngles;
            var rightRotation = _rightSide.eulerAngles;
            leftRotation.x = rightRotation.x = value;

            _leftSide.eulerAngles = leftRotation;
            _rightSide.eulerAngles = rightRotation;
        }
    }

    private float _wrapAngle;

    public float WrapAngle
    {
        get => _wrapAngle;
        set
        {
            _wrapAngle = value;

            // Mirrored about the midline: a value of 10 gives the left side y = 10 and the right
            // side y = -10, while x from PantoscopicTilt is kept.
            var leftRotation = _leftSide.eulerAngles;
            var rightRotation = _rightSide.eulerAngles;
            leftRotation.y = _wrapAngle;
            rightRotation.y = -_wrapAngle;

            _leftSide.eulerAngles = leftRotation;
            _rightSide.eulerAngles = rightRotation;
        }
    }

    private Vector2 _lensSize;

    /// <summary>
    /// Applies x and y as the scale of both lenses, with z fixed at 1.
    /// </summary>
    public Vector2 LensSize
    {
        get => _lensSize;
        set
        {
            _lensSize = value;

            var scale = new Vector3(_lensSize.x, _lensSize.y, 1);
            _lensLeft.localScale = _lensRight.localScale = scale;
        }
    }

    public Vector3 LensGapTopDepth
    {
        get => _lensGapTopDepth;
        set
        {
            _lensGapTopDepth = value;

            // x is the full gap split evenly: (20, 15, 0) puts the left lens at (10, 15, 0) and
            // the right lens at (-10, 15, 0) in local space.
            _lensLeft.localPosition = new Vector3(value.x * 0.5f, value.y, value.z);
            _lensRight.localPosition = new Vector3(value.x * -0.5f, value.y, value.z);
        }
    }

    public Vector3 Origin => _bridge.transform.position;
    public MeshFilter Filter => _filter;

    public void Prepare(bool oldOffset)
    {
        // The old layout uses a fixed local position; otherwise the bridge moves to the world
        // point that OriginLocator derives from the face mesh.
        if (oldOffset)
        {
            _bridge.localPosition = new Vector3(0, 0.026f, 0.03f);
        }
        else
        {
            _bridge.position = OriginLocator.WorldBridge(_filter);
        }
    }

    public enum Guide
    {
        None,
        Pantoscopic,
        Wrap,
        Lens,
    }
}
