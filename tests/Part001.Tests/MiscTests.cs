/*
 * Checks ComponentCopy on transforms, rect transforms, a raw image, a layout group and a plain
 * class. It also checks FirstUnusedId, BrandRemote's default URLs and reading SplashScreenData
 * from JSON.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VelviNix;
using Xunit;
using static Scene;

[Collection("Host")]
public class MiscTests
{
    [Fact]
    public void ComponentCopyTakesTheNearestCopierOfTheSameType()
    {
        Host.Reset();
        var (from, to) = (new GameObject("a").transform, new GameObject("b").transform);
        from.localPosition = new(1, 2, 3);
        from.localRotation = Quaternion.Euler(0, 90, 0);
        from.localScale = new(2, 2, 2);
        ComponentCopy.Copy(from, to);
        Assert.Equal((from.localPosition, from.localScale), (to.localPosition, to.localScale));
        // The rotation goes through Near because a quaternion built from Euler angles may not
        // round-trip exactly.
        Near(from.localRotation, to.localRotation);

        var rect = new GameObject("r", typeof(RectTransform)).GetComponent<RectTransform>();
        var other = new GameObject("o", typeof(RectTransform)).GetComponent<RectTransform>();
        rect.anchorMin = new(0.2f, 0.3f);
        rect.offsetMax = new(4, 5);
        ComponentCopy.Copy(rect, other);
        Assert.Equal((rect.anchorMin, rect.offsetMax), (other.anchorMin, other.offsetMax));

        var position = rect.localPosition;
        // Copying a Transform onto a RectTransform is expected to leave the target's position as
        // it was.
        ComponentCopy.Copy(from, rect);
        Assert.Equal(position, rect.localPosition);

        var (image, imageTo) = (new GameObject("i").AddComponent<RawImage>(), new GameObject("j").AddComponent<RawImage>());
        (image.color, image.texture) = (new Color(1, 0, 0), new Texture2D(1, 1));
        ComponentCopy.Copy(image, imageTo);
        Assert.Equal((image.color, image.texture), (imageTo.color, imageTo.texture));

        var (group, groupTo) = (new GameObject("g").AddComponent<VerticalLayoutGroup>(), new GameObject("h").AddComponent<VerticalLayoutGroup>());
        group.padding = new RectOffset(1, 2, 3, 4);
        ComponentCopy.Copy(group, groupTo);
        // The copy gets its own RectOffset, so later edits to one padding do not reach the other.
        Assert.NotSame(group.padding, groupTo.padding);
        Assert.Equal(2, groupTo.padding.right);

        var framed = new Framed();
        // On a plain class, PropertyCopier sets Width and must pass over the getter-only Twice
        // without failing.
        new ComponentCopy.PropertyCopier().Copy(new Framed { Width = 3 }, framed);
        Assert.Equal(3, framed.Width);
    }

    class Framed
    {
        public int Width { get; set; }
        public int Twice => Width * 2;
    }

    [Fact]
    public void FirstUnusedIdStartsAtOne()
    {
        Assert.Equal(1, LogicUtils.FirstUnusedId(new int[0]));
        Assert.Equal(3, LogicUtils.FirstUnusedId(new[] { 1, 2, 4 }));
        Assert.Equal(1, LogicUtils.FirstUnusedId(new[] { 0, 2 }));
    }

    [Fact]
    public void BrandRemoteGivesItsUrls()
    {
        var brand = ScriptableObject.CreateInstance<BrandRemote>();
        // With nothing set, only the database URL has a default; both storage URLs are empty.
        Assert.Equal(("https://remote-db.database.example", "", ""), (brand.DatabaseUrl, brand.StorageUrl, brand.StorageAccessUrl));
    }

    [Fact]
    public void SplashScreenDataFromJson()
    {
        // Json.NET accepts the single quotes. PhoneSize is given by enum name and TabletSize by
        // its number 4, which is expected to read as CenterHalf.
        var splash = JsonConvert.DeserializeObject<SplashScreenData>(
            "{'BackgroundColor': {'r': 1, 'g': 0.5, 'b': 0, 'a': 1}, 'Enabled': true, 'ImageUrl': 'i.png', 'PhoneSize': 'FillFit', 'TabletSize': 4}");
        Assert.Equal((new Color(1, 0.5f, 0, 1), true, "i.png", SplashScreenData.SizeType.FillFit, SplashScreenData.SizeType.CenterHalf),
            (splash.BackgroundColor, splash.Enabled, splash.ImageUrl, splash.PhoneSize, splash.TabletSize));
    }
}
