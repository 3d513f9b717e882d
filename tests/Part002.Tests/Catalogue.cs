/*
 * Reads catalogue JSON with Json.NET into the glasses schema, the parts schema and a store code.
 * It then links the objects by hand as the loader does and checks names, prices, analytics ids and
 * base-style sharing. It also checks the BrandRemote URLs built from its ids, FirstUnusedId and
 * ApiAsset.SetAsset. The constructor resets Host before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Host")]
public class Catalogue
{
    public Catalogue() => Host.Reset();

    /// <summary>
    /// Every single quote becomes a double quote, so JSON can be written inside verbatim strings; a
    /// value therefore cannot contain an apostrophe.
    /// </summary>
    static T Parse<T>(string json) => JsonConvert.DeserializeObject<T>(json.Replace('\'', '"'));

    [Fact]
    public void GlassesSchemaFromJson_StylesAnalyticsAndSizes()
    {
        var schema = Parse<ModelsSchema>(@"{'Glasses': {
            'g1': {'Name': 'Aster', 'Trademark': true, 'Price': 120, 'DefaultSizeName': 'M', 'SizeReferences': {'L': 'g2'},
                   'SpecKeys': {'3': {'Name': 'Tint', 'Type': 'Color'}}, 'Measurements': {'LensGap': 0.02}, 'Offset': {},
                   'Styles': [{'FrameColorName': 'Black', 'InternalName': 'a-b',
                               'SpecValues': {'3': {'Color': {'r': 0, 'g': 0, 'b': 1, 'a': 1}}}}, {'InternalName': 'a-c'}]},
            'g2': {'Name': 'Aster', 'Price': 130, 'Styles': [{'FrameColorName': 'Black', 'InternalName': 'a-b-l'}, {}]}},
            'Categories': {'c1': {'Name': 'Round'}}, 'TagKinds': {'k': {'Name': 'Shape', 'Tags': {'t': {'Order': 1}}}}}");
        // Populate is expected to set each model's Id from its dictionary key, as the g1 check
        // shows.
        IdItem.Populate(schema.Glasses);
        var (g1, g2) = (schema.Glasses["g1"], schema.Glasses["g2"]);
        // FullName adds ™ only when Trademark is true; g2 has no Trademark.
        Assert.Equal(("g1", "Aster™", "Aster"), (g1.Id, g1.FullName, g2.FullName));
        Assert.Equal((true, false), (g1.HasSizeReferences, g2.HasSizeReferences));
        // The spec key "3" is read as the int key 3, and "Color" as the enum value.
        Assert.Equal((SpecKeyType.Color, new Color(0, 0, 1, 1)), (g1.SpecKeys[3].Type, g1.Styles[0].SpecValues[3].Color));
        Assert.Equal(("Round", "Shape", 1), (schema.Categories["c1"].DisplayName, schema.TagKinds["k"].DisplayName, schema.TagKinds["k"].Tags["t"].Order));
        // The expected x is half the LensGap of 0.02, negative on the left.
        H.Near(new Vector3(-.01f, .007f, -.001f), g1.Measurements.LeftOrigin);
        H.Near(new Vector3(.01f, .007f, -.001f), g1.Measurements.RightOrigin);
        // An empty Offset object is expected to give angles (0, 180, 0).
        H.Near(new Vector3(0, 180, 0), g1.Offset.Angles);

        // As the catalogue loader links them: sizes, models and base styles.
        (g1.SizeName, g2.SizeName, g1.Sizes) = ("M", "L", new Dictionary<string, GlassesModel> { ["L"] = g2 });
        Assert.True(g1.HasSizes);
        // Indices: 0 is a-b and 1 is a-c from g1; 2 is a-b-l and 3 is the empty style from g2.
        var styles = g1.Styles.Concat(g2.Styles).ToArray();
        foreach (var s in g1.Styles) s.Model = g1;
        // Every g2 style takes g1's first style as its base.
        foreach (var s in g2.Styles) (s.Model, s.BaseStyle) = (g2, g1.Styles[0]);
        var (baseStyle, other, large) = (styles[0], styles[1], styles[2]);
        // model_id is g1, the base style's model, while style_id and size_name come from the large
        // style and g2.
        Assert.Equal(new[] { ("model_id", "g1"), ("style_id", "a-b-l"), ("size_name", "L") }, large.GetAnalyticsID());
        // The name joins the model name, frame colour and size with double underscores; the price
        // is g2's 130.
        Assert.Equal(("Aster__Black__L", 130f), (large.GetAnalyticsName(), large.GetPrice()));
        // With no size name on g1, size_name becomes "-" and the name drops its size part.
        g1.SizeName = null;
        Assert.Equal(new[] { ("model_id", "g1"), ("style_id", "a-b"), ("size_name", "-") }, baseStyle.GetAnalyticsID());
        Assert.Equal("Aster__Black", baseStyle.GetAnalyticsName());
        // Styles that share the base a-b match either way, including two g2 styles; a-c shares
        // with neither.
        Assert.Equal(new[] { true, true, true, false, false }, new[] { baseStyle.ShareBase(large), large.ShareBase(baseStyle), large.ShareBase(styles[3]), other.ShareBase(large), large.ShareBase(other) });
    }

    [Fact]
    public void PartsSchemaFromJson_PartNamesAndProducts()
    {
        var parts = Parse<PartsSchema>(@"{'GlassesParts': {
            'FrameModels': {'f': {'Name': 'Frame', 'Prefix': 'Neo', 'AssetBundleVersion': 4, 'Styles': {'r': {'Name': 'Red', 'Price': 50, 'Order': 2}, 'b': {'Name': 'Blue', 'Price': 60, 'Order': 1}}}},
            'BridgeModels': {'b': {'Name': 'Bridge', 'Styles': {'x': {'Name': 'Thin', 'Price': 5}}}},
            'TempleModels': {'t': {'Name': 'Temple', 'Styles': {'y': {'Name': 'Long', 'Price': 20}}}},
            'LensParts': {'Colors': {'clear': {'Name': 'Clear', 'Price': 10}, 'sun': {'Name': 'Sun'}}}}}").GlassesParts;
        Assert.Equal(5, parts.Length);
        // PartModels lists the frame, bridge and temple models in that order.
        Assert.Equal(new[] { "Frame", "Bridge", "Temple" }, parts.PartModels.Select(m => m.Name));
        var (frame, bridge, temple) = (parts.FrameModels["f"], parts.BridgeModels["b"], parts.TempleModels["t"]);
        // As the catalogue loader links them: ids from the keys, each style to its model.
        IdItem.Populate(parts.FrameModels); IdItem.Populate(parts.BridgeModels); IdItem.Populate(parts.TempleModels);
        IdItem.Populate(frame.Styles); IdItem.Populate(bridge.Styles); IdItem.Populate(temple.Styles); IdItem.Populate(parts.LensParts.Colors);
        foreach (var model in parts.PartModels)
            foreach (var style in model.Parts) style.Model = model;
        // OrderedStyles sorts by Order, so Blue (1) comes before Red (2). FullName puts the
        // model's Prefix and a space before the style name; the bridge has no Prefix.
        Assert.Equal(new[] { "Neo Blue", "Neo Red" }, frame.OrderedStyles.Select(s => s.FullName));
        // The frame style takes AssetBundleVersion 4 from its model, and its AssetBundleId is its
        // own id.
        Assert.Equal(("Thin", 4, "b"), (bridge.Styles["x"].FullName, frame.Styles["b"].AssetBundleVersion, frame.Styles["b"].AssetBundleId));

        var product = new PartsProduct { Frame = frame.Styles["b"], Temple = temple.Styles["y"] };
        // Without a bridge and lens, their pairs are left out of the analytics id, and the price
        // is 60 + 20 = 80.
        Assert.Equal(new[] { ("frame_model_id", "f"), ("frame_style_id", "b"), ("temple_model_id", "t"), ("temple_style_id", "y") }, product.GetAnalyticsID());
        Assert.Equal(("Blue__Long", 80f), (product.GetAnalyticsName(), product.GetPrice()));
        (product.Bridge, product.Lens) = (bridge.Styles["x"], parts.LensParts.Colors["clear"]);
        Assert.Equal(new[] { ("frame_model_id", "f"), ("frame_style_id", "b"), ("bridge_model_id", "b"), ("bridge_style_id", "x"),
            ("temple_model_id", "t"), ("temple_style_id", "y"), ("lens_id", "clear") }, product.GetAnalyticsID());
        // With bridge 5 and lens 10, the price is 60 + 5 + 20 + 10 = 95, and the name lists the
        // frame, bridge, temple and lens styles.
        Assert.Equal(("Blue__Thin__Long__Clear", 95f), (product.GetAnalyticsName(), product.GetPrice()));
    }

    [Fact]
    public void StoreCodeFromJson()
    {
        var store = Parse<StoreCode>(@"{'SplashScreen': {'BackgroundColor': {'r': 0.1, 'g': 0.2, 'b': 0.3, 'a': 1}, 'PhoneSize': 'CenterHalf'},
            'UnsupportedScreen': {'Text': 'Sorry'},
            'RespecCategories': {'c1': {'Hide': false}, 'c2': {}},
            'RespecGlasses': {'g1': {'Price': 99, 'Styles': {'s': {'SpecValues': {'2': {'String': '52'}}}}}},
            'Colors': {'1': {'r': 1, 'g': 0, 'b': 0, 'a': 1}}, 'Sprites': {'2': 'logo'}}");
        Assert.Equal(new Color(.1f, .2f, .3f, 1), store.SplashScreen.BackgroundColor);
        Assert.Equal((SplashScreenData.SizeType.CenterHalf, "Sorry"), (store.SplashScreen.PhoneSize, store.UnsupportedScreen.Text));
        // Hide is nullable: false when given, null when left out.
        Assert.Equal(((bool?)false, (bool?)null), (store.RespecCategories["c1"].Hide, store.RespecCategories["c2"].Hide));
        var g1 = store.RespecGlasses["g1"];
        Assert.Equal((99f, (bool?)null, "52"), (g1.Price, g1.Hide, g1.Styles["s"].SpecValues[2].String));
        // Colors and Sprites are keyed by int, read from the JSON keys "1" and "2".
        Assert.Equal((new Color(1, 0, 0, 1), "logo"), (store.Colors[1], store.Sprites[2]));
    }

    [Fact]
    public void BrandRemoteUrls_FirstUnusedId_AndApiAssetSetAsset()
    {
        // Set returns the asset, so the two private ids can be chained. The three URLs are built
        // from the database id and the storage id.
        var brand = ScriptableObject.CreateInstance<BrandRemote>().Set("_databaseId", "shop").Set("_storageId", "shop.app");
        Assert.Equal(("https://shop.firebaseio.com/", "gs://shop.app/", "https://firebasestorage.googleapis.com/v0/b/shop.app/o/"),
            (brand.DatabaseUrl, brand.StorageUrl, brand.StorageAccessUrl));

        Assert.Equal(new[] { 0, 2, 3, 2, 1 }, new[] { new int[0], new[] { 0, 1, 3 }, new[] { 2, 1, 0 }, new[] { 7, 1, 0 }, new[] { 0, 0 } }.Select(LogicUtils.FirstUnusedId));

        var asset = ScriptableObject.CreateInstance<ApiAsset>();
        // NativeOffset in the JSON arrives as the asset's Offset.
        asset.SetAsset(Parse<LensonApi.V20.Asset>("{'Id': 'a1', 'Name': 'Aster', 'Measurements': {'LensGap': 0.02}, 'NativeOffset': {'AngleY': 90}}"));
        Assert.Equal(("a1", "Aster", .02f, 90f), (asset.Id, asset.Name, asset.Measurements.LensGap, asset.Offset.AngleY));
        // LastUpdate is expected to hold the current Unix time in seconds, to within five seconds.
        Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - asset.LastUpdate, 0, 5);
    }
}
