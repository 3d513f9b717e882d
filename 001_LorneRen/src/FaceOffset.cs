/*
 * Drives a lens-fitting shader and its on-screen guides from three measurements: pantoscopic tilt,
 * wrap angle and lens size with gap, top and depth. Call Prepare first, because it finds the mesh
 * renderer and sets NormalSign, and every setter relies on them. Each property converts between
 * measurement units and normalized values held in the renderer's material property block returned
 * by PropertyBlock(). The wrap and tilt setters also rotate guide transforms and tint the colour
 * renderers. ShownGuide selects which guide is visible.
 */
using EVP;
using Lean.Common;
using UnityEngine;

public partial class FaceOffset : MonoBehaviour {
    [Header("[Visualization]")]
    [SerializeField] private LeanSelectableRendererColor LensCutDepth;

    [SerializeField] private LeanSelectableRendererColor LensWarp;
    [SerializeField] private LeanSelectableRendererColor LensTiltX;
    [SerializeField] private LeanSelectableRendererColor LensTiltY;
    [SerializeField] private Transform PantoscopicViz;
    [SerializeField] private Transform WrapViz;
    [SerializeField] private Transform LensViz;

    [Header("[Bounds]")]
    [SerializeField] private float LensGap = 25;

    [SerializeField] private float LensDepthOffset = 40;

    public enum Guide { None, Pantoscopic, Wrap, Lens }

    /// <summary>
    /// Write-only. It first turns every guide off and then turns on only the set for the chosen
    /// guide, so None leaves them all hidden.
    /// </summary>
    public Guide ShownGuide {
        set {
            LensCutDepth.enabled = false;
            LensWarp.enabled = false;
            LensTiltX.enabled = false;
            LensTiltY.enabled = false;
            WrapViz.gameObject.SetActive(false);
            PantoscopicViz.gameObject.SetActive(false);
            LensViz.gameObject.SetActive(false);
            switch (value) {
                case Guide.Pantoscopic:
                    LensTiltX.enabled = true;
                    LensTiltY.enabled = true;
                    PantoscopicViz.gameObject.SetActive(true);
                    break;
                case Guide.Wrap:
                    LensWarp.enabled = true;
                    WrapViz.gameObject.SetActive(true);
                    break;
                case Guide.Lens:
                    LensCutDepth.enabled = true;
                    LensViz.gameObject.SetActive(true);
                    break;
            }
        }
    }

    private Renderer Renderer;

    /// <summary>
    /// The setter gives both tilt objects the same rotation, with value 1 meaning 90 degrees about
    /// x. The getter reads back only LensTiltX. Example: 0.5 becomes Euler 45, so q.x = sin(22.5°)
    /// ≈ 0.383, and asin·2 gives 45° back, which becomes 0.5.
    /// </summary>
    public float PantoscopicTilt {
        // The angle about x, read back from the quaternion's x component and scaled by 90.
        get => Mathf.Asin(LensTiltX.transform.localRotation.x) * 2 * Mathf.Rad2Deg / 90;
        set {
            LensTiltX.transform.localRotation = LensTiltY.transform.localRotation =
                Quaternion.Euler(value * 90, 0, 0);
            LensTiltX.Color = LensTiltY.Color = new Color(0.9f, 0.128f * value * NormalSign, 0.404f * value);
        }
    }

    /// <summary>
    /// OffsetX stores value/45 with the sign of NormalSign, and the getter inverts it. Example: 9
    /// with NormalSign -1 stores -0.2, which reads back as 9.
    /// </summary>
    public float WrapAngle {
        get => PropertyBlock().GetFloat("OffsetX") * 45 / NormalSign;
        set {
            // OffsetY is reset to 0 on every write.
            Renderer.SetPropertyBlock(
                PropertyBlock().Set("OffsetX", value / 45 * NormalSign, "OffsetY", 0)
            );
            WrapViz.localRotation = Quaternion.Euler(0, -value, 0);
            var color = -value / 50;
            LensWarp.Color = new Color(0.55f, 0.149f * color, 0.62f * color);
        }
    }

    /// <summary>
    /// Sizes are stored in LensGap units. Example: (50, 30) with LensGap 25 stores SizeX 2 and
    /// SizeY 1.2.
    /// </summary>
    public Vector2 LensSize {
        get {
            var block = PropertyBlock();
            return new Vector2(block.GetFloat("SizeX"), block.GetFloat("SizeY")) * LensGap;
        }
        set => Renderer.SetPropertyBlock(
            PropertyBlock().Set("SizeX", value.x / LensGap, "SizeY", value.y / LensGap)
        );
    }

    /// <summary>
    /// x and z map to Center in half-gap units, and y maps to Depth. Example: y -60, offset 40, gap
    /// 25 gives Depth (60-40)/25 = 0.8. The getter also subtracts ExtrudeDepth, which the setter
    /// never writes, so y reads back unchanged only while ExtrudeDepth is 0.
    /// </summary>
    public Vector3 LensGapTopDepth {
        get {
            var block = PropertyBlock();
            return new Vector3(block.GetVector("Center").x * (LensGap / 2),
                -(block.GetFloat("Depth") * LensGap + LensDepthOffset) -
                block.GetFloat("ExtrudeDepth"),
                block.GetVector("Center").y * (LensGap / 2));
        }
        set {
            // The sign of z picks the sign of the blue channel.
            var isNegative = value.z < 0;
            var align = 0.128f / 2 * 190 / NormalSign;
            LensCutDepth.Color = new Color(0.9f, (value.y - align) / 190, 0.404f * (isNegative ? -1 : 1)) * 2;
            Renderer.SetPropertyBlock(PropertyBlock()
                .Set("Center", new Vector4(value.x / (LensGap / 2), value.z / (LensGap / 2), 0, 0))
                .Set("Depth", (-value.y - LensDepthOffset) / LensGap));
        }
    }

    /// <summary>
    /// World-space centre of the mesh bounds.
    /// </summary>
    public Vector3 Origin => transform.TransformPoint(Filter.sharedMesh.bounds.center);
    public MeshFilter Filter { get; private set; }

    /// <summary>
    /// With false, the three guides are hidden and the four colour objects are destroyed.
    /// NormalSign becomes -1 for true and 1 for false.
    /// </summary>
    public void Prepare(bool oldOffset) {
        Filter = GetComponentInChildren<MeshFilter>();
        Renderer = Filter.GetComponent<Renderer>();

        if (!oldOffset) {
            PantoscopicViz.gameObject.SetActive(false);
            WrapViz.gameObject.SetActive(false);
            LensViz.gameObject.SetActive(false);
            Destroy(LensCutDepth.gameObject);
            Destroy(LensWarp.gameObject);
            Destroy(LensTiltX.gameObject);
            Destroy(LensTiltY.gameObject);
        }

        NormalSign = oldOffset ? -1 : 1;
    }

    private int NormalSign { get; set; }
}
