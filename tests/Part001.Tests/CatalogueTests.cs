/*
 * Checks what the catalogue model types derive from JSON once IdItem.Populate or their Prepare
 * methods have run. This covers ids taken from dictionary keys, sort orders, and back-links
 * between models, categories, colours, sizes and variants. It also covers the analytics ids,
 * names, prices and action URLs built from them. The inputs are single-quoted JSON literals, which
 * Json.NET accepts. One test sets the static Host.Platform before preparing store content, which
 * changes the asset bundle URLs chosen.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static QuamemexApi;

[Collection("Host")]
public class CatalogueTests
{
    static T Json<T>(string json) => JsonConvert.DeserializeObject<T>(json);

    [Fact]
    public void GlassesStylesFromJsonGiveAnalyticsNamePriceAndSharedBase()
    {
        // Three styles of one model: the first two share names and size 52, and only the first has
        // a lens colour; the third has size 54.
        var models = Json<Dictionary<string, GlassesModel>>(@"{'aria': {'Name': 'Aria', 'Category': 'women', 'Price': 120,
            'SpecKeys': {'1': {'Name': 'Size', 'Primary': true}}, 'SizeReferences': {'52': 'aria52'}, 'Styles': [
            {'LensColorName': 'Grey', 'FrameColorName': 'Black', 'SpecValues': {'1': {'String': '52'}}, 'LensColor': {'r': 0.5, 'g': 0.5, 'b': 0.5, 'a': 1}},
            {'LensColorName': 'Grey', 'FrameColorName': 'Black', 'SpecValues': {'1': {'String': '52'}}},
            {'LensColorName': 'Grey', 'FrameColorName': 'Black', 'SpecValues': {'1': {'String': '54'}}}]}}");
        // Populate gives each model its dictionary key as Id, here aria.
        IdItem.Populate(models);
        var model = models["aria"];
        model.SizeName = "52";
        Assert.Equal(("aria", "Size", "Aria 52", true), (model.Id, model.SpecKeys[1].Name, model.FullName, model.HasSizes));
        var styles = model.Styles;
        // The loop supplies what the JSON does not carry: the back-link to the model, the primary
        // spec pair, the tags and the buy URL. The analytics and action calls below all read
        // these.
        foreach (var style in styles)
        {
            style.Model = model;
            style.PrimarySpec = (model.SpecKeys[1], style.SpecValues[1]);
            style.Tags = new() { ["shape"] = new() { "round", "oval" }, ["fit"] = new() { "wide" } };
            style.BuyUrl = "buy";
        }
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), styles[0].LensColor);
        // Ids come in a fixed order: style, lens colour, frame colour, gender from the model's
        // Category, then one entry per tag category sorted by name. So fit precedes shape although
        // shape was added first, and a category's tags are joined as round,oval.
        Assert.Equal(new[] { ("product::style", "aria"), ("product::lenscolor", "Grey"), ("product::framecolor", "Black"),
            ("product::gender", "women"), ("product::tag:fit", "wide"), ("product::tag:shape", "round,oval") }, styles[0].GetAnalyticsID());
        Assert.Equal(("Aria 52", 120f, "buy"), (styles[0].GetAnalyticsName(), styles[0].GetPrice(), styles[0].GetActionUrl()));
        // ShareBase ignores the lens colour that only the first style has, but not the size value,
        // so 52 against 54 gives false.
        Assert.True(styles[0].ShareBase(styles[1]));
        Assert.False(styles[0].ShareBase(styles[2]));
        // With no display name set, a tag shows its Id.
        Assert.Equal("t", new GlassesTag { Id = "t" }.DisplayName);
    }

    [Fact]
    public void PartModelsAndPartsProductFromJson()
    {
        var parts = Json<GlassesParts>(@"{'FrameModels': {'f1': {'Name': 'Fr', 'AssetBundleVersion': 3,
            'Styles': {'s2': {'Name': 'Two', 'Price': 10, 'Order': 1}, 's1': {'Name': 'One', 'Price': 20, 'Order': 1}}}},
            'BridgeModels': {'b1': {'Prefix': 'BR', 'Styles': {'x': {'Name': 'Br', 'Price': 5}}}},
            'TempleModels': {'t1': {'Styles': {'y': {'Name': 'Te', 'Price': 7}}}},
            'LensParts': {'Colors': {'l1': {'Name': '#ff0000', 'Price': 1}, 'l2': {'Name': 'Clear'}}}}");
        // dynamic lets one loop populate each part model's Styles and set each style's back-link,
        // whatever the model's concrete type.
        foreach (var model in parts.PartModels.Cast<dynamic>())
        {
            IdItem.Populate(model.Styles);
            foreach (GlassesPartStyle style in model.Parts)
                style.Model = model;
        }
        IdItem.Populate(parts.FrameModels);
        IdItem.Populate(parts.BridgeModels);
        IdItem.Populate(parts.LensParts.Colors);
        var frame = parts.FrameModels["f1"];
        Assert.Equal(3, parts.Length);
        // AutoPrefix is the model's Id when no Prefix is set, and the Prefix otherwise.
        Assert.Equal(new[] { "f1", "BR" }, new GlassesPartModel[] { frame, parts.BridgeModels["b1"] }.Select(m => m.AutoPrefix));
        // With equal Order values, s1 comes ahead of s2, the reverse of their JSON order.
        Assert.Equal(new[] { "s1", "s2" }, frame.OrderedStyles.Select(s => s.Id));
        var one = frame.Styles["s1"];
        // Paths are built from the model Id and style Id under Frames, and the bundle version
        // comes from the model, here 3.
        Assert.Equal(("Frames/f1/Images/s1.png", "Frames/f1/AssetBundle/s1.ab", "Frames/f1/AssetBundle/s1.ab", 3, "Fr FramePart"),
            (one.ImageUrl, one.AssetBundleUrl, one.AssetBundleId, one.AssetBundleVersion, one.FullName));

        var product = new PartsProduct { Frame = one, Bridge = parts.BridgeModels["b1"].Styles["x"],
            Temple = parts.TempleModels["t1"].Styles["y"], Lens = parts.LensParts.Colors["l1"] };
        Assert.Equal(new[] { ("product::frame", "s1"), ("product::bridge", "x"), ("product::temple", "y"), ("product::lenscolor", "#ff0000") },
            product.GetAnalyticsID());
        // The name joins the four style names with spaces, and the price sums them: 20 + 5 + 7 + 1
        // = 33.
        Assert.Equal(("One Br Te #ff0000", 33f), (product.GetAnalyticsName(), product.GetPrice()));
        product.Lens = parts.LensParts.Colors["l2"];
        // Swapping in the lens named Clear turns the last analytics key from product::lenscolor
        // into product::lens.
        Assert.Equal(("product::lens", "l2"), product.GetAnalyticsID().Last());
    }

    [Fact]
    public void AppDataPrepareOrdersAndLinksTheCatalogue()
    {
        var data = Json<V2.AppData>(@"{'TagCategories': {'c': {'Id': 'c', 'Tags': {'t': {'Id': 't'}}}},
            'Categories': {'m': {'Id': 'm'}, 'x': {'Id': ' '}},
            'Models': {'a': {'Id': 'a', 'CategoryId': 'm', 'Order': 2, 'Price': 10, 'Url': 'u',
                'Colors': {'k': {'Id': 'k', 'Order': 1}, 'w': {'Id': 'w'}}, 'Sizes': {'s': {'Id': 's'}},
                'Variants': {'v1': {'Id': '-std.black', 'ColorId': 'k', 'SizeId': 's', 'Order': 1, 'TagIds': {'c': {'c.t': false}}},
                    'v2': {'Id': 'v2', 'ColorId': 'w', 'SizeId': 'z'}}},
              'b': {'Id': 'b', 'CategoryId': 'm', 'Order': 1, 'Colors': {}, 'Sizes': {}, 'Variants': {}}}}");
        data.Prepare();
        var (a, m) = (data.Models["a"], data.Categories["m"]);
        // Models in a category are sorted by Order, so b (1) comes before a (2).
        Assert.Equal(new[] { "b", "a" }, m.Models.Select(x => x.Id));
        // A category that no model points to keeps a null Models list rather than an empty one.
        Assert.Null(data.Categories["x"].Models);
        Assert.Same(m, a.Category);
        // Tag ids are rewritten with their category id in front, so t becomes c.t.
        Assert.Equal("c.t", data.TagCategories["c"].Tags.Single().Id);
        // Colours sort by Order too: w, with no Order (0), comes before k (1).
        Assert.Equal(new[] { "w", "k" }, a.Colors.Select(c => c.Id));
        var (v1, v2) = (a.VariantDict["v1"], a.VariantDict["v2"]);
        Assert.Equal((a.Colors[1], a.Sizes[0]), (v1.Color, v1.Size));
        // v2's unknown SizeId z leaves Size null instead of failing.
        Assert.Null(v2.Size);
        Assert.Same(v1, a.Colors[1].WithSizeOrDefault(a.Sizes[0]));
        Assert.Same(v2, a.Colors[1].WithSizeOrDefault(null));
        // The analytics name comes from the variant Id, with -std.black becoming STD_BLACK. Price
        // 10 and action URL u fall back to the model's Price and Url.
        Assert.Equal(("STD_BLACK", 10f, "u"), (v1.GetAnalyticsName(), v1.GetPrice(), v1.GetActionUrl()));
        // A tag is reported as a category and tag id pair even when its flag is false.
        Assert.Equal(new[] { ("c", "c.t") }, v1.GetAnalyticsID());
    }

    [Fact]
    public void StoreContentPrepareFallsBackToModelValuesAndNameUrls()
    {
        // The models sit under Frames and are read back through Models. Variant v has no Id,
        // colour or size, and w has no Asset.
        var content = Json<V20.StoreContent>(@"{'Categories': {'m': {'Id': 'm'}}, 'Frames': {'f': {'Id': 'f', 'Name': 'England',
            'CategoryId': 'm', 'Price': 50, 'ActionUrl': 'buy', 'Colors': {'BLACK': {}}, 'Sizes': {'STANDARD': {}},
            'Variants': {'v': {'Price': 40, 'Asset': {'Name': 'n1', 'FileUrls': {'preview_image': 'p.png', 'asset_bundle_android': 'a.ab'}}},
                'w': {'Id': 'w', 'Order': 1, 'ActionUrl': 'w-buy'}}}}}");
        // Must be set before Prepare, since it decides which asset bundle file URL a variant
        // takes.
        Host.Platform = RuntimePlatform.Android;
        content.Prepare();
        var f = content.Models["f"];
        var (v, w) = (f.Variants[0], f.Variants[1]);
        Assert.Same(content.Categories["m"], f.Category);
        // v takes the model's only colour and size, and its Id is built as size key, dot, colour
        // key.
        Assert.Equal((f.Colors[0], f.Sizes[0], "STANDARD.BLACK"), (v.Color, v.Size, v.Id));
        // URLs come from the asset's file URLs, with the Android bundle picked by the platform set
        // above. ImageVersion is the asset name's string hash, which is stable only within one
        // process.
        Assert.Equal(("p.png", "a.ab", (long)"n1".GetHashCode()), (v.ImageUrl, v.AssetBundleUrl, v.ImageVersion));
        // w, with no Asset, gets these fixed URLs and bundle version 0.
        Assert.Equal(("https://cdn.assets.example/file/10026.women-bridge.v9annna.glb1678750200-png",
            "https://cdn.assets.example/file/10026.women-bridge.glb1678750200", 0L), (w.ImageUrl, w.AssetBundleUrl, w.AssetBundleVersion));
        // A variant's own price or action URL wins, and a missing one falls back to the model's,
        // here 50 and buy.
        Assert.Equal((40f, "buy", 50f, "w-buy"), (v.GetPrice(), v.GetActionUrl(), w.GetPrice(), w.GetActionUrl()));
        Host.Platform = RuntimePlatform.IPhonePlayer;
        // Prepared again under iPhone, v finds no iOS bundle in its asset's file URLs and falls
        // back to the same URL w got.
        v.Prepare();
        Assert.Equal(w.AssetBundleUrl, v.AssetBundleUrl);
    }

    [Fact]
    public void StorePrepareKeysColoursAndSpritesByNumberAndFormKeepsLabelledFields()
    {
        var store = Json<V20.Store>(@"{'Colors': {'1': {'Id': 'a', 'Color': {'r': 1, 'g': 0, 'b': 0, 'a': 1}}, '01': {'Id': 'b'}},
            'MeasurementsForm': {'Fields': {'a': {'Id': 'a', 'Label': 'Your name', 'Order': 2}, 'b': {'Id': 'b', 'Label': 'Phone?', 'Order': 1}, 'c': {'Label': ' '}}}}");
        store.Prepare();
        // Keys are parsed as numbers, so 1 and 01 collide and one colour remains, the one with Id
        // a. Its Color is built from the r, g, b, a values.
        Assert.Equal(("a", new Color(1, 0, 0, 1)), (store.Colors.Single().Value.Id, store.Colors[1].Color.Value));
        // A store without Sprites gets an empty collection, not null.
        Assert.Empty(store.Sprites);
        var form = store.MeasurementsForm;
        form.Prepare();
        // Field c, with its blank label, is dropped, and the rest sort by Order. The label Phone?
        // gives an optional Phone field, and Your name a required Name field.
        Assert.Equal(new[] { ("b", false, V20.StoreFormField.ContentType.Phone), ("a", true, V20.StoreFormField.ContentType.Name) },
            form.Fields.Select(x => (x.Id, x.Required, x.Type)));
        // A sprite key that is not a number makes Prepare throw FormatException.
        Assert.Throws<System.FormatException>(() => Json<V20.Store>("{'Sprites': {'x': {}}}").Prepare());
    }
}
