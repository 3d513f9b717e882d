/*
 * Tests the responsive components and helpers against a simulated screen and device.
 * ResponsiveCanvasScaler picks the device setting, then an enabled aspect-ratio setting, and
 * otherwise the default. The layout and rect components apply their settings at Awake. DeviceInfo
 * classifies the aspect ratio and orientation. ComponentCopy copies components of several types.
 * Device sets the screen and device generation and clears DeviceInfo's static caches, so a test
 * can switch devices mid-run.
 */
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VelviNix;
using Xunit;
using static VelviNix.DeviceInfo.AspectRatioType;

[Collection("Host")]
public class Responsive
{
    public Responsive()
    {
        Host.Reset();
        // Each test starts on a 1920×1080 device of unknown generation.
        Device(1920, 1080, DeviceGeneration.Unknown);
    }

    /// <summary>A new device: DeviceInfo reads its values once per run.</summary>
    static void Device(int width, int height, DeviceGeneration generation)
    {
        // Without clearing the three caches, DeviceInfo would keep the values read for the
        // previous screen.
        Host.SetScreen(width, height);
        Host.DeviceGeneration = generation;
        foreach (var cache in new[] { "_aspectRatio", "_isIPhoneX", "_isIPad" })
            H.SetStatic(typeof(DeviceInfo), cache, null);
    }

    /// <summary>Default; 4:3 disabled; 16:9 with its resolution only; iPhone X; iPad disabled.</summary>
    const string ScalerGroup = @"{'Default': {'ReferenceResolution': {'Value': {'x': 800, 'y': 600}}, 'MatchWidthOrHeight': {'Value': 0.5}},
        'AspectRatios': [{'ReferenceResolution': {'Enabled': true, 'Value': {'x': 4, 'y': 3}}}, {},
            {'Enabled': true, 'ReferenceResolution': {'Enabled': true, 'Value': {'x': 1920, 'y': 1080}}, 'MatchWidthOrHeight': {'Value': 1}}],
        'IPhoneX': {'Enabled': true, 'ReferenceResolution': {'Enabled': true, 'Value': {'x': 1125, 'y': 2436}}, 'MatchWidthOrHeight': {}},
        'IPad': {'ReferenceResolution': {'Enabled': true, 'Value': {'x': 2048, 'y': 1536}}}}";

    /// <summary>
    /// Adds the scaler and fills its private setting group from ScalerGroup.
    /// </summary>
    static ResponsiveCanvasScaler Scaler(GameObject go) => go.AddComponent<ResponsiveCanvasScaler>().SetJson("_settingGroup", ScalerGroup);

    [Fact]
    public void ComponentsTakeTheirSettingsAtAwake()
    {
        var canvas = H.Go("Canvas");
        // The canvas stays inactive while settings are filled, so its components' Awake runs only
        // at activation.
        canvas.SetActive(false);
        var scaler = Scaler(canvas);
        var layout = H.Go("List", canvas.transform).AddComponent<ResponsiveVerticalLayoutGroup>()
            .SetJson("_settingGroup", "{'Default': {'Top': {'Value': 7}, 'Spacing': {'Value': 3}}}");
        layout.padding = new RectOffset(1, 2, 3, 4);
        var reference = H.Go("Ref").AddComponent<RectTransform>();
        (reference.pivot, reference.anchorMin, reference.anchorMax, reference.anchoredPosition, reference.sizeDelta)
            = (new Vector2(0, 1), new Vector2(.1f, .2f), new Vector2(.3f, .4f), new Vector2(5, 6), new Vector2(70, 80));
        var rect = H.Go("Panel", canvas.transform).AddComponent<ResponsiveRectTransform>().SetJson("_settingGroup", "{'Default': {'RefValues': {}}}");
        // A RectTransform can't come from JSON, so the reference is set on the nested setting by
        // reflection.
        rect.Get("_settingGroup").Get("Default").Get("RefValues").Set("Value", reference);

        canvas.SetActive(true);

        // At 1920×1080 the 16:9 entry applies its enabled reference resolution. Its match value
        // isn't enabled, and matchWidthOrHeight reads 0, not the default's 0.5.
        Assert.Equal(new Vector2(1920, 1080), scaler.referenceResolution);
        Assert.Equal(0, scaler.matchWidthOrHeight);
        // Top 7 replaces the padding top of 3 and spacing becomes 3. Left, right and bottom keep
        // 1, 2 and 4.
        Assert.Equal((1, 2, 7, 4, 3f), (layout.padding.left, layout.padding.right, layout.padding.top, layout.padding.bottom, layout.spacing));
        var t = (RectTransform)rect.transform;
        // The panel takes the reference's pivot, anchors, position and size.
        Assert.Equal((reference.pivot, reference.anchorMin, reference.anchorMax, reference.anchoredPosition, reference.sizeDelta),
            (t.pivot, t.anchorMin, t.anchorMax, t.anchoredPosition, t.sizeDelta));
    }

    [Fact]
    public void TheDeviceSettingThenTheEnabledAspectRatioSettingElseDefaultIsApplied()
    {
        var scaler = Scaler(H.Go("Canvas"));
        (Vector2, float) Applied(int w, int h, DeviceGeneration g)
        {
            Device(w, h, g);
            scaler.UpdateResponsiveSettings();
            return (scaler.referenceResolution, scaler.matchWidthOrHeight);
        }

        // 1024×768 is 4:3. That entry has only its resolution enabled, not itself, so the default
        // applies.
        Assert.Equal((new Vector2(800, 600), .5f), Applied(1024, 768, DeviceGeneration.Unknown));
        // The enabled iPhone X setting supplies 1125×2436. Its empty match setting leaves 0.5.
        Assert.Equal((new Vector2(1125, 2436), .5f), Applied(1125, 2436, DeviceGeneration.iPhoneXS));
        // The iPad setting isn't enabled, so the default is used.
        Assert.Equal((new Vector2(800, 600), .5f), Applied(2048, 1536, DeviceGeneration.iPadPro3Gen));
        // 1500×1000 is 3:2, whose entry is empty, so the default is used.
        Assert.Equal((new Vector2(800, 600), .5f), Applied(1500, 1000, DeviceGeneration.Unknown));
    }

    [Theory]
    [InlineData(768, 1024, _4x3, true)]
    [InlineData(1440, 1000, _4x3, false)]
    [InlineData(1000, 1450, _3x2__16x10, true)]
    [InlineData(1600, 1000, _3x2__16x10, false)]
    [InlineData(1920, 1080, _16x9, false)]
    [InlineData(1125, 2436, _19_5x9, true)]
    [InlineData(3000, 1000, _19_5x9, false)]
    public void AspectRatioIsTheNearestTypeByMidpoints(int width, int height, DeviceInfo.AspectRatioType type, bool portrait)
    {
        // Cases sit either side of the boundaries. 1440×1000 (1.44) is still 4:3, while 1000×1450
        // (1.45) is already 3:2/16:10. 3000×1000 (3.0) lies far past 19.5:9 and still maps to it.
        // Portrait holds when height exceeds width.
        Device(width, height, DeviceGeneration.Unknown);
        Assert.Equal((type, portrait), (DeviceInfo.AspectRatio, DeviceInfo.PortraitMode));
    }

    [Fact]
    public void ComponentCopyUsesTheDeepestCopierForTheType()
    {
        (T, T) Two<T>() where T : Component => (H.Go("A").AddComponent<T>(), H.Go("B").AddComponent<T>());
        var (from, to) = Two<RectTransform>();
        (from.localPosition, from.localEulerAngles, from.localScale) = (new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(2, 2, 2));
        (from.anchorMin, from.anchorMax, from.sizeDelta, from.pivot, from.anchoredPosition) = (new Vector2(.1f, .1f), new Vector2(.9f, .9f), new Vector2(10, 20), new Vector2(0, 0), new Vector2(3, 4));
        // For a RectTransform, anchoredPosition is compared rather than localPosition.
        ComponentCopy.Copy(from, to);
        Assert.Equal((from.localRotation, from.localScale, from.anchorMin, from.anchorMax, from.sizeDelta, from.pivot, from.anchoredPosition),
            (to.localRotation, to.localScale, to.anchorMin, to.anchorMax, to.sizeDelta, to.pivot, to.anchoredPosition));

        var (p, q) = Two<Transform>();
        p.localPosition = new Vector3(4, 5, 6);
        ComponentCopy.Copy(p, q);
        Assert.Equal(p.localPosition, q.localPosition);

        var (layout, layoutTo) = Two<VerticalLayoutGroup>();
        (layout.padding, layout.spacing) = (new RectOffset(1, 2, 3, 4), 5);
        ComponentCopy.Copy(layout, layoutTo);
        // Padding is copied into a separate RectOffset, not shared.
        Assert.NotSame(layout.padding, layoutTo.padding);
        Assert.Equal((1, 2, 3, 4, 5f), (layoutTo.padding.left, layoutTo.padding.right, layoutTo.padding.top, layoutTo.padding.bottom, layoutTo.spacing));

        var (scaler, scalerTo) = Two<CanvasScaler>();
        (scaler.referenceResolution, scaler.matchWidthOrHeight, scalerTo.enabled) = (new Vector2(1080, 1920), .3f, false);
        ComponentCopy.Copy(scaler, scalerTo);
        // The target's enabled state is copied too, so it goes from false to true.
        Assert.Equal((new Vector2(1080, 1920), .3f, true), (scalerTo.referenceResolution, scalerTo.matchWidthOrHeight, scalerTo.enabled));

        var (bridge, bridgeTo) = Two<BridgeData>();
        bridge.Set("_leftAnchor", H.Go("L", null, new Vector3(-1, 0, 0)).transform).Set("_rightAnchor", H.Go("R", null, new Vector3(2, 0, 0)).transform);
        ComponentCopy.Copy(bridge, bridgeTo);
        // The copied anchors are 3 apart, from -1 to 2, so the copy reports Width 3.
        Assert.Equal(3, bridgeTo.Width, 5);

        var (image, imageTo) = Two<Image>();
        image.color = new Color(1, 0, 0);
        ComponentCopy.Copy(image, imageTo);
        Assert.Equal(new Color(1, 0, 0), imageTo.color);
    }
}
