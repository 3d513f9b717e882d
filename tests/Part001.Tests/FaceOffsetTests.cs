/*
 * Tests FaceOffset in its two modes. After Prepare(true), ShownGuide picks which colour guides and
 * visualisation objects are on, and the lens setters write the mesh renderer's property block.
 * After Prepare(false) and one frame, the guides are gone and OffsetX changes sign. xUnit builds a
 * new instance for each test, so the constructor gives every test a fresh face, a child lens mesh,
 * and guide objects that are placed in FaceOffset's private fields by name.
 */
using System.Linq;
using Lean.Common;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Scene;

[Collection("Host")]
public class FaceOffsetTests
{
    FaceOffset face;
    Renderer renderer;
    /// <summary>
    /// The order follows the constructor's names: 0 cut depth, 1 warp, 2 tilt X, 3 tilt Y. The
    /// assertions index by it.
    /// </summary>
    LeanSelectableRendererColor[] guides;
    Transform[] viz;

    public FaceOffsetTests()
    {
        Host.Reset();
        face = new GameObject("Face").AddComponent<FaceOffset>();
        renderer = Meshed("Mesh", face.transform, Vector3.zero, Vector3.one, "Lens").GetComponent<Renderer>();
        guides = new[] { "LensCutDepth", "LensWarp", "LensTiltX", "LensTiltY" }.Select(Guide<LeanSelectableRendererColor>).ToArray();
        viz = new[] { "PantoscopicViz", "WrapViz", "LensViz" }.Select(Guide<Transform>).ToArray();
    }

    T Guide<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(face.transform);
        // A GameObject always has a Transform, so that case takes the existing one instead of
        // adding a component.
        var guide = typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
        Field(face, name, guide);
        return guide;
    }

    MaterialPropertyBlock Block()
    {
        var block = new MaterialPropertyBlock();
        // Copies the renderer's current block into the new one, so the tests read what the setters
        // wrote.
        renderer.GetPropertyBlock(block);
        return block;
    }

    [Fact]
    public void OldOffsetGuidesShowOneAtATimeAndTakeTheValues()
    {
        face.Prepare(true);
        face.ShownGuide = FaceOffset.Guide.Pantoscopic;
        // Pantoscopic turns on only the two tilt guides and the first visualisation.
        Assert.Equal(new[] { false, false, true, true }, guides.Select(g => g.enabled));
        Assert.Equal(new[] { true, false, false }, viz.Select(v => v.gameObject.activeSelf));
        face.ShownGuide = FaceOffset.Guide.Lens;
        Assert.Equal(new[] { true, false, false, false }, guides.Select(g => g.enabled));
        Assert.Equal(new[] { false, false, true }, viz.Select(v => v.gameObject.activeSelf));

        face.PantoscopicTilt = 0.5f;
        Near(Quaternion.Euler(45, 0, 0), guides[3].transform.localRotation);
        Near(new Color(0.9f, -0.064f, 0.202f), guides[2].Color);
        Assert.Equal(0.5f, face.PantoscopicTilt, 4);

        face.WrapAngle = 9;
        face.LensSize = new Vector2(50, 25);
        face.LensGapTopDepth = new Vector3(5, -50, -2.5f);
        var block = Block();
        Assert.Equal(new[] { -0.2f, 0, 2, 1, 0.4f }, new[] { "OffsetX", "OffsetY", "SizeX", "SizeY", "Depth" }.Select(block.GetFloat));
        Assert.Equal(new Vector4(0.4f, -0.2f, 0, 0), block.GetVector("Center"));
        Near(Quaternion.Euler(0, -9, 0), viz[1].localRotation);
        Near(new Color(0.55f, 0.149f * -0.18f, 0.62f * -0.18f), guides[1].Color);
        Near(new Color(1.8f, (-50 + 12.16f) / 95, -0.808f, 2), guides[0].Color);

        // The getters read back what the setters wrote, not the material's values.
        var material = renderer.sharedMaterial;
        // Only the shared material changes here; the renderer's property block is left as it was.
        material.SetFloat("OffsetX", 0.3f);
        material.SetFloat("SizeX", 3);
        material.SetFloat("ExtrudeDepth", 1);
        Assert.Equal(9, face.WrapAngle, 4);
        Assert.Equal(new Vector2(50, 25), face.LensSize);
        Near(new Vector3(5, -50, -2.5f), face.LensGapTopDepth);
    }

    [Fact]
    public void NewOffsetDropsTheGuidesAndFlipsTheSign()
    {
        face.Prepare(false);
        Host.Frame();
        // Unity's == reports a destroyed component as null, even though the array still holds the
        // reference.
        Assert.All(guides, g => Assert.True(g == null));
        Assert.All(viz, v => Assert.False(v.gameObject.activeSelf));
        Assert.Same(renderer, face.Filter.GetComponent<Renderer>());
        face.WrapAngle = 9;
        Assert.Equal(0.2f, Block().GetFloat("OffsetX"));
        face.transform.localScale = new(2, 2, 2);
        // (1, 1, 1) equals the centre (0.5, 0.5, 0.5) of the mesh's two vertices after the
        // parent's scale of 2.
        Near(new(1, 1, 1), face.Origin);
    }
}
