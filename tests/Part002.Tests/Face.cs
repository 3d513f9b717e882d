/*
 * Builds a face mesh of 1067 vertices, only a few of them set, on an object at (1, 2, 3) scaled by
 * 2. It checks OriginLocator's bridge and ear points, and FaceOffset's guides, setters and origin.
 * The guide transforms and the face filter are placed in FaceOffset's private fields by name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Host")]
public class Face
{
    readonly MeshFilter _face;

    public Face()
    {
        Host.Reset();
        var v = new Vector3[1067];
        v[394] = new Vector3(0, .03f, .01f);
        v[10] = new Vector3(.001f, .02f, .05f);
        v[11] = new Vector3(.01f, .02f, .09f);
        v[12] = new Vector3(0, .06f, .1f);
        v[13] = new Vector3(0, .1f, 0);
        v[14] = new Vector3(0, -.01f, .2f);
        v[1066] = new Vector3(-.07f, .03f, -.05f);
        v[497] = new Vector3(.07f, .03f, -.05f);
        _face = H.Go("Face", null, new Vector3(1, 2, 3)).AddComponent<MeshFilter>();
        _face.transform.localScale = new Vector3(2, 2, 2);
        _face.sharedMesh = new Mesh { vertices = v };
    }

    [Fact]
    public void OriginLocatorFindsTheNoseBridgeAndTheEars()
    {
        var mesh = _face.sharedMesh;
        // The expected bridge takes x and z from v[10] and y from v[394].
        H.Near(new Vector3(.001f, .03f, .05f), OriginLocator.LocalBridge(mesh));
        // World is position + 2 × local: (1 + .002, 2 + .06, 3 + .1).
        H.Near(new Vector3(1.002f, 2.06f, 3.1f), OriginLocator.WorldBridge(_face));
        // The ears match v[1066] and v[497] directly.
        H.Near(new Vector3(-.07f, .03f, -.05f), OriginLocator.LocalLeftEar(mesh));
        H.Near(new Vector3(.07f, .03f, -.05f), OriginLocator.LocalRightEar(mesh));
        // Left ear: (1 - .14, 2 + .06, 3 - .1).
        H.Near(new Vector3(.86f, 2.06f, 2.9f), OriginLocator.WorldLeftEar(_face));
        H.Near(new Vector3(1.14f, 2.06f, 2.9f), OriginLocator.WorldRightEar(_face));
    }

    [Fact]
    public void FaceOffsetMovesItsGuidesAndBridge()
    {
        var offset = H.Go("Offset").AddComponent<FaceOffset>().Set("_filter", _face);
        var names = new[] { "_bridge", "_leftSide", "_rightSide", "_pantoscopicIn", "_pantoscopicOut", "_wrapTop", "_wrapBottom", "_lensLeft", "_lensRight" };
        var t = names.ToDictionary(n => n, n => H.Go(n, offset.transform).transform);
        foreach (var (n, tr) in t) offset.Set(n, tr);
        // Gives the active state of the six guides that follow the bridge and sides, in the order
        // of names.
        bool[] Shown() => names.Skip(3).Select(n => t[n].gameObject.activeSelf).ToArray();

        offset.ShownGuide = FaceOffset.Guide.Wrap;
        // Wrap shows only its top and bottom guides.
        Assert.Equal(new[] { false, false, true, true, false, false }, Shown());
        offset.ShownGuide = FaceOffset.Guide.None;
        Assert.DoesNotContain(true, Shown());

        offset.PantoscopicTilt = 8;
        offset.WrapAngle = 10;
        Assert.Equal((8f, 10f), (offset.PantoscopicTilt, offset.WrapAngle));
        // Both sides take the tilt about x; the wrap angle turns them about y in opposite
        // directions.
        Assert.True(t["_leftSide"].rotation == Quaternion.Euler(8, 10, 0) && t["_rightSide"].rotation == Quaternion.Euler(8, -10, 0));

        offset.LensSize = new Vector2(2, 3);
        H.Near(new Vector3(2, 3, 1), t["_lensRight"].localScale);
        offset.LensGapTopDepth = new Vector3(20, 15, 5);
        // The gap of 20 is split ±10 across the lenses; top and depth become y and z.
        H.Near(new Vector3(10, 15, 5), t["_lensLeft"].localPosition);
        H.Near(new Vector3(-10, 15, 5), t["_lensRight"].localPosition);

        offset.transform.position = new Vector3(0, 1, 0);
        offset.Prepare(true);
        H.Near(new Vector3(0, 1.026f, .03f), offset.Origin);
        offset.Prepare(false);
        // After Prepare(false), the origin is the face's world bridge.
        H.Near(OriginLocator.WorldBridge(_face), offset.Origin);
    }
}
