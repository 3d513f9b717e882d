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
        Device(1920, 1080, DeviceGeneration.Unknown);
    }

    /// <summary>A new device: DeviceInfo's values are read once per run of the app.</summary>
    static void Device(int width, int height, DeviceGeneration generation)
    {
        Host.SetScreen(width, height);
        Host.DeviceGeneration = generation;
        foreach (var cache in new[] { "_aspectRatio", "_isIPhoneX", "_isIPad" })
            H.SetStatic(typeof(DeviceInfo), cache, null);
    }

    static string V2(float x, float y) => $"{{\"x\":{x},\"y\":{y}}}";

    /// <summary>Scaler settings: Default, the 4:3 entry disabled, the 16:9 entry with only its resolution enabled, iPhone X, iPad disabled.</summary>
    static readonly string ScalerGroup = $@"{{
        ""Default"": {{""ReferenceResolution"": {{""Value"": {V2(800, 600)}}}, ""MatchWidthOrHeight"": {{""Value"": 0.5}}}},
        ""AspectRatios"": [
            {{""ReferenceResolution"": {{""Enabled"": true, ""Value"": {V2(4, 3)}}}}},
            {{}},
            {{""Enabled"": true, ""ReferenceResolution"": {{""Enabled"": true, ""Value"": {V2(1920, 1080)}}}, ""MatchWidthOrHeight"": {{""Value"": 1}}}}],
        ""IPhoneX"": {{""Enabled"": true, ""ReferenceResolution"": {{""Enabled"": true, ""Value"": {V2(1125, 2436)}}}, ""MatchWidthOrHeight"": {{}}}},
        ""IPad"": {{""ReferenceResolution"": {{""Enabled"": true, ""Value"": {V2(2048, 1536)}}}}}}}";

    static ResponsiveCanvasScaler Scaler(GameObject go) => go.AddComponent<ResponsiveCanvasScaler>().SetJson("_settingGroup", ScalerGroup);

    [Fact]
    public void ComponentsTakeTheirSettingsAtAwake()
    {
        var canvas = H.Go("Canvas");
        canvas.SetActive(false);
        var scaler = Scaler(canvas);
        var layout = H.Go("List", canvas.transform).AddComponent<ResponsiveVerticalLayoutGroup>()
            .SetJson("_settingGroup", @"{""Default"": {""Top"": {""Value"": 7}, ""Spacing"": {""Value"": 3}}}");
        layout.padding = new RectOffset(1, 2, 3, 4);
        var reference = H.Go("Ref").AddComponent<RectTransform>();
        (reference.pivot, reference.anchorMin, reference.anchorMax, reference.anchoredPosition, reference.sizeDelta)
            = (new Vector2(0, 1), new Vector2(.1f, .2f), new Vector2(.3f, .4f), new Vector2(5, 6), new Vector2(70, 80));
        var rect = H.Go("Panel", canvas.transform).AddComponent<ResponsiveRectTransform>().SetJson("_settingGroup", @"{""Default"": {""RefValues"": {}}}");
        rect.Get("_settingGroup").Get("Default").Get("RefValues").Set("Value", reference);

        canvas.SetActive(true);

        Assert.Equal(new Vector2(1920, 1080), scaler.referenceResolution);
        Assert.Equal(0, scaler.matchWidthOrHeight);
        Assert.Equal((1, 2, 7, 4, 3f), (layout.padding.left, layout.padding.right, layout.padding.top, layout.padding.bottom, layout.spacing));
        var t = (RectTransform)rect.transform;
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

        Assert.Equal((new Vector2(800, 600), .5f), Applied(1024, 768, DeviceGeneration.Unknown));
        Assert.Equal((new Vector2(1125, 2436), .5f), Applied(1125, 2436, DeviceGeneration.iPhoneXS));
        Assert.Equal((new Vector2(800, 600), .5f), Applied(2048, 1536, DeviceGeneration.iPadPro3Gen));
        Assert.Equal((new Vector2(800, 600), .5f), Applied(1500, 1000, DeviceGeneration.Unknown));
    }

    [Theory]
    [InlineData(1024, 768, _4x3, false)]
    [InlineData(768, 1024, _4x3, true)]
    [InlineData(1440, 1000, _4x3, false)]
    [InlineData(1000, 1450, _3x2__16x10, true)]
    [InlineData(1600, 1000, _3x2__16x10, false)]
    [InlineData(1920, 1080, _16x9, false)]
    [InlineData(1125, 2436, _19_5x9, true)]
    [InlineData(3000, 1000, _19_5x9, false)]
    public void AspectRatioIsTheNearestTypeByMidpoints(int width, int height, DeviceInfo.AspectRatioType type, bool portrait)
    {
        Device(width, height, DeviceGeneration.Unknown);
        Assert.Equal((type, portrait), (DeviceInfo.AspectRatio, DeviceInfo.PortraitMode));
    }

    [Fact]
    public void ComponentCopyUsesTheDeepestCopierForTheType()
    {
        var from = H.Go("From").AddComponent<RectTransform>();
        var to = H.Go("To").AddComponent<RectTransform>();
        (from.localPosition, from.localEulerAngles, from.localScale) = (new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(2, 2, 2));
        (from.anchorMin, from.anchorMax, from.sizeDelta, from.pivot, from.anchoredPosition) = (new Vector2(.1f, .1f), new Vector2(.9f, .9f), new Vector2(10, 20), new Vector2(0, 0), new Vector2(3, 4));
        ComponentCopy.Copy(from, to);
        Assert.Equal((from.localRotation, from.localScale, from.anchorMin, from.anchorMax, from.sizeDelta, from.pivot, from.anchoredPosition),
            (to.localRotation, to.localScale, to.anchorMin, to.anchorMax, to.sizeDelta, to.pivot, to.anchoredPosition));

        var plain = H.Go("Plain").transform;
        ComponentCopy.Copy(H.Go("P", null, new Vector3(4, 5, 6)).transform, plain);
        Assert.Equal(new Vector3(4, 5, 6), plain.localPosition);

        var layoutFrom = H.Go("L1").AddComponent<VerticalLayoutGroup>();
        var layoutTo = H.Go("L2").AddComponent<VerticalLayoutGroup>();
        (layoutFrom.padding, layoutFrom.spacing) = (new RectOffset(1, 2, 3, 4), 5);
        ComponentCopy.Copy(layoutFrom, layoutTo);
        Assert.NotSame(layoutFrom.padding, layoutTo.padding);
        Assert.Equal((1, 2, 3, 4, 5f), (layoutTo.padding.left, layoutTo.padding.right, layoutTo.padding.top, layoutTo.padding.bottom, layoutTo.spacing));

        var scalerFrom = H.Go("S1").AddComponent<CanvasScaler>();
        var scalerTo = H.Go("S2").AddComponent<CanvasScaler>();
        (scalerFrom.referenceResolution, scalerFrom.matchWidthOrHeight, scalerTo.enabled) = (new Vector2(1080, 1920), .3f, false);
        ComponentCopy.Copy(scalerFrom, scalerTo);
        Assert.Equal((new Vector2(1080, 1920), .3f, true), (scalerTo.referenceResolution, scalerTo.matchWidthOrHeight, scalerTo.enabled));

        var anchors = new[] { H.Go("L", null, new Vector3(-1, 0, 0)).transform, H.Go("R", null, new Vector3(2, 0, 0)).transform };
        var bridgeFrom = H.Go("B1").AddComponent<BridgeData>().Set("_leftAnchor", anchors[0]).Set("_rightAnchor", anchors[1]);
        var bridgeTo = H.Go("B2").AddComponent<BridgeData>();
        ComponentCopy.Copy(bridgeFrom, bridgeTo);
        Assert.Equal(3, bridgeTo.Width, 5);
    }
}
