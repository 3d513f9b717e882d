/*
 * Tests for the glasses components. FrameData mirrors a right temple anchor into a left one.
 * FrameBridgeData spaces the two frames and fits a bridge between them. TempleData keeps the
 * temples' rotation and moves them onto anchors. FrameLensData validates its material references
 * and assigns a lens material. Each test builds a GameObject hierarchy with H.Go or At, fills
 * private serialized fields by reflection through H.Set (which returns the object, so calls
 * chain), calls the component and checks positions, rotations or materials.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Host")]
public class Glasses
{
    public Glasses() => Host.Reset();

    /// <summary>
    /// Creates a named child at a local position and sets its local Euler angles, which default to
    /// zero.
    /// </summary>
    static Transform At(string name, Transform parent, Vector3 pos, Vector3 euler = default)
    {
        var t = H.Go(name, parent, pos).transform;
        t.localEulerAngles = euler;
        return t;
    }

    [Fact]
    public void FrameDataMirrorsAMissingTempleAnchorOnce()
    {
        var frame = H.Go("Frame").AddComponent<FrameData>();
        Assert.False(frame.Validate());
        // The mirrored anchor should negate x in position and negate the y and z Euler angles: 20
        // becomes 340 and 30 becomes 330, modulo 360.
        var right = At("Right", frame.transform, new Vector3(.07f, .01f, -.02f), new Vector3(5, 20, 30));
        frame.Set("_rightTempleAnchor", right);
        Assert.True(frame.Validate());

        var left = frame.LeftTempleAnchor;
        Assert.Same(frame.transform, left.parent);
        H.Near(new Vector3(-.07f, .01f, -.02f), left.localPosition);
        H.Near(new Vector3(5, 340, 330), left.localEulerAngles);
        // A second read returns the same Transform, so the mirror is made only once.
        Assert.Same(left, frame.LeftTempleAnchor);
        Assert.Same(right, frame.RightTempleAnchor);
    }

    [Fact]
    public void SetBridgeHidesTheDefaultBridgeSpacesTheFramesAndPlacesTheBridgeOnTheAnchors()
    {
        var glasses = H.Go("Glasses").AddComponent<FrameBridgeData>();
        // Both bridge anchors share this tilt, so the bridge's rotation can be compared with an
        // anchor's rotation later.
        var tilt = new Vector3(10, 0, 0);
        var leftFrame = At("LeftFrame", glasses.transform, new Vector3(-.03f, 0, 0));
        var rightFrame = At("RightFrame", glasses.transform, new Vector3(.03f, 0, 0));
        var leftAnchor = At("LB", leftFrame, new Vector3(.01f, .01f, 0), tilt);
        var rightAnchor = At("RB", rightFrame, new Vector3(-.01f, .01f, 0), tilt);
        var defaultBridge = H.Go("DefaultBridge", glasses.transform);
        glasses.Set("_defaultBridge", defaultBridge).Set("_leftFrame", leftFrame).Set("_rightFrame", rightFrame)
            .Set("_leftBridgeAnchor", leftAnchor).Set("_rightBridgeAnchor", rightAnchor).Set("_setDistance", .05f);
        Assert.True(glasses.Validate() && glasses.ShowBridge);

        // The anchors start at ±.02 (frame ±.03 plus offset ∓.01). SetDistance moves the frames so
        // the anchors end .05 apart, at ±.025.
        glasses.SetDistance();
        H.Near(new Vector3(-.025f, .01f, 0), leftAnchor.position);
        H.Near(new Vector3(.025f, .01f, 0), rightAnchor.position);

        var bridge = H.Go("Bridge").AddComponent<BridgeData>();
        var bridgeLeft = At("L", bridge.transform, new Vector3(-.012f, 0, .002f));
        var bridgeRight = At("R", bridge.transform, new Vector3(.012f, .007f, .002f));
        bridge.Set("_leftAnchor", bridgeLeft).Set("_rightAnchor", bridgeRight);
        // The anchors differ by .024 in x and .007 in y, and sqrt(.024² + .007²) = .025.
        Assert.Equal(.025f, bridge.Width, 6);

        // The frames move again so the anchors sit the bridge's Width (.025) apart, at ±.0125. The
        // default bridge is deactivated.
        glasses.SetBridge(bridge);
        Assert.False(defaultBridge.activeSelf);
        H.Near(new Vector3(-.0125f, .01f, 0), leftAnchor.position);
        H.Near(new Vector3(.0125f, .01f, 0), rightAnchor.position);
        Assert.True(leftAnchor.rotation == bridge.transform.rotation);
        // The bridge anchors' midpoint lands on the frame anchors' midpoint, (0, .01, 0).
        H.Near(new Vector3(0, .01f, 0), (bridgeLeft.position + bridgeRight.position) / 2);
    }

    [Fact]
    public void TemplesKeepTheirRotationWithoutAFaceAndMoveToAnchors()
    {
        var model = H.Go("Model").transform;
        var left = At("LT", model, new Vector3(-.07f, 0, 0), new Vector3(0, 15, 0));
        var right = At("RT", model, new Vector3(.07f, 0, 0), new Vector3(0, 345, 0));
        model.gameObject.AddComponent<ModelData>().Set("_leftTemple", left).Set("_rightTemple", right);
        var temples = model.gameObject.AddComponent<TempleData>().Set("_leftTemple", left).Set("_rightTemple", right);
        var turned = (left.localRotation, right.localRotation);
        // With no face present, two frames of updates leave both temples' local rotations as they
        // were.
        Host.Frames(2);
        Assert.True(turned.Item1 == left.localRotation && turned.Item2 == right.localRotation);

        // ToAnchors puts each temple at the world position of its anchor, here two unparented
        // objects, and keeps its local rotation.
        temples.ToAnchors(At("A", null, new Vector3(-1, 2, 3)), At("B", null, new Vector3(1, 2, 3)));
        H.Near(new Vector3(-1, 2, 3), left.position);
        H.Near(new Vector3(1, 2, 3), right.position);
        Assert.True(turned.Item1 == left.localRotation);
    }

    [Fact]
    public void FrameLensDataValidatesItsReferencesAndSetsTheLens()
    {
        Material M() => new Material((Shader)null);
        var two = H.Go("Two").AddComponent<MeshRenderer>();
        var one = H.Go("One").AddComponent<MeshRenderer>();
        (two.sharedMaterials, one.sharedMaterials) = (new[] { M(), M() }, new[] { M() });
        var lens = H.Go("Lens").AddComponent<FrameLensData>();
        Assert.False(lens.Validate());
        // Rebuilds _materialReferences from JSON with only MaterialIndex set, then assigns
        // Renderer on each element. Each element is written back because GetValue returns a boxed
        // copy if the element type is a struct.
        void Refs(params (MeshRenderer renderer, int index)[] refs)
        {
            var array = (Array)lens.SetJson("_materialReferences", "[" + string.Join(",", refs.Select(r => "{'MaterialIndex':" + r.index + "}")) + "]").Get("_materialReferences");
            for (int i = 0; i < refs.Length; i++)
                array.SetValue(array.GetValue(i).Set("Renderer", refs[i].renderer), i);
        }
        // An empty list fails validation. Index 1 on the single-material renderer fails too.
        // Validation passes once every index fits its renderer's material count.
        Refs();
        Assert.False(lens.Validate());
        Refs((two, 1), (one, 1));
        Assert.False(lens.Validate());
        Refs((two, 1), (one, 0));
        Assert.True(lens.Validate());

        var glass = M();
        var kept = two.sharedMaterials[0];
        // Only the referenced slots take the lens material: two[1] and one[0]. two[0] keeps its
        // original material.
        lens.SetLens(glass);
        Assert.Equal(new[] { kept, glass, glass }, new[] { two.sharedMaterials[0], two.sharedMaterials[1], one.sharedMaterials[0] });
    }
}
