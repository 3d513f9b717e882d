/*
 * Tests that FrameData.Validate makes two temple anchors on a frame mesh and reuses them on later
 * calls. It also tests that ModelData.Validate and Spread place the bridge and temples on the
 * frame, and that the lens setters hand materials to the frame and lens renderers. Both tests
 * build the same frame box from FrameMin and FrameMax.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Scene;

[Collection("Host")]
public class GlassesAssemblyTests
{
    static readonly Vector3 FrameMin = new(-0.5f, -0.25f, 0.15f), FrameMax = new(0.7f, 0.25f, 0.25f);

    [Fact]
    public void FrameValidateMakesTempleAnchorsAtTheEarPoints()
    {
        Host.Reset();
        var frame = Meshed("Frame", null, FrameMin, FrameMax).AddComponent<FrameData>();
        frame.transform.rotation = Quaternion.Euler(0, 0, 30);
        Assert.True(frame.Validate());
        // 0.64 and -0.44 lie 0.06 inside the box's x ends of 0.7 and -0.5. z 0.2 is the middle of
        // 0.15 to 0.25.
        Near(new(0.64f, 0, 0.2f), frame.LeftTempleAnchor.localPosition);
        Near(new(-0.44f, 0, 0.2f), frame.RightTempleAnchor.localPosition);
        // The frame is rolled 30° about z, yet the expected world rotations have no roll.
        Near(Quaternion.Euler(90, -90, 0), frame.LeftTempleAnchor.rotation);
        Near(Quaternion.Euler(90, 90, 0), frame.RightTempleAnchor.rotation);
        Assert.Same(frame.RightTempleAnchor, frame.transform.GetChild(0));

        var left = frame.LeftTempleAnchor;
        // A second call keeps the same anchors and adds no children.
        Assert.True(frame.Validate());
        Assert.Same(left, frame.LeftTempleAnchor);
        Assert.Equal(2, frame.transform.childCount);
        // An object with no mesh fails validation.
        Assert.False(new GameObject().AddComponent<FrameData>().Validate());

        frame.transform.localScale = new(2, 2, 2);
        Near(frame.LeftTempleAnchor.position, OriginLocator.WorldLeftEar(frame.MeshFilter));
    }

    [Fact]
    public void ModelPutsBridgeTemplesAndLensesOnTheFrame()
    {
        Host.Reset();
        var model = new GameObject("Model").AddComponent<ModelData>();
        var frame = Meshed("Frame", model.transform, FrameMin, FrameMax, "Frame", "Lens");
        var frameBridge = frame.AddComponent<FrameBridgeData>();
        frame.AddComponent<FrameLensData>();
        var rightLens = Meshed("LensR", frame.transform, Vector3.zero, Vector3.one, "LensGlass");
        var bridge = Meshed("Bridge", model.transform, -Vector3.one, Vector3.one).AddComponent<BridgeData>();
        var left = Meshed("Temple_L", model.transform, new(-0.94f, -0.1f, 0), new(-0.54f, 0.1f, 0.4f)).AddComponent<TempleData>().transform;
        var right = Meshed("Temple_R", model.transform, Vector3.zero, Vector3.one).transform;

        Assert.True(model.Validate());
        model.Spread();
        // The bridge goes to the centre of the frame box: x is (-0.5 + 0.7) / 2 = 0.1 and z is
        // (0.15 + 0.25) / 2 = 0.2.
        Near(new(0.1f, 0, 0.2f), bridge.transform.position);
        // The temple mesh's ear point lies 0.2 left of its origin: the left temple takes that offset.
        Near(new(0.83f, 0, 0.2f), left.position);
        Near(new(-0.43f, 0, 0.2f), right.position);
        // Each temple is pitched 90° about x, then turned 35° about y, in opposite directions for
        // the two sides.
        Near(Quaternion.AngleAxis(-35, Vector3.up) * Quaternion.Euler(90, 0, 0), left.rotation);
        Near(Quaternion.AngleAxis(35, Vector3.up) * Quaternion.Euler(90, 0, 0), right.rotation);

        frameBridge.SetBridge(bridge);
        // Setting the bridge hides both the bridge and frame renderers and clears ShowBridge.
        Assert.False(bridge.MeshRenderer.enabled || frame.GetComponent<MeshRenderer>().enabled || frameBridge.ShowBridge);

        var frameLens = model.FrameLensData;
        foreach (var lens in new[] { Material("Blue"), Material("Red") })
        {
            frameLens.SetLens(lens);
            // The frame keeps its first material and takes the lens in its second slot. Setting
            // two lenses in turn checks that the slot is replaced rather than appended.
            Assert.Equal(new[] { "Frame", lens.name }, System.Array.ConvertAll(frame.GetComponent<MeshRenderer>().sharedMaterials, m => m.name));
            Assert.Same(lens, rightLens.GetComponent<MeshRenderer>().sharedMaterials[0]);
        }
    }
}
