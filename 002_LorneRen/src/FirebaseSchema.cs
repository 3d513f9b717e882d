/*
 * Newtonsoft.Json data classes for glasses models, parts and per-store settings, plus the product
 * types built on them. Dictionary keys carry each item's identity: IdItem.Populate copies them
 * into the JsonIgnored Id fields. Other NonSerialized links (Model, Sizes, Specs, Tags, BaseStyle)
 * are not set by deserialization, so they must be filled before any member that reads them is
 * used. GlassesStyle and PartsProduct implement IProduct and build analytics IDs, names and prices
 * from those links. Part styles and lenses expose IAssetBundleEntry data for asset loading.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using VelveRia;

/// <summary>
/// Base for entries stored as dictionary values whose key is their ID. Id is excluded from both
/// JSON and Unity serialization, so it stays unset until Populate runs.
/// </summary>
public abstract class IdItem
{
    [JsonIgnore]
    [System.NonSerialized]
    public string Id;

    /// <summary>
    /// Writes each key into its value's Id; for example, {"m1": model} gives model.Id == "m1". A
    /// null dictionary or a null value throws.
    /// </summary>
    public static void Populate<T>(Dictionary<string, T> dict)
    where T : IdItem
    {
        foreach ((string key, T val) in dict)
        {
            val.Id = key;
        }
    }
}

#region Glasses

[System.Serializable]
public class ModelsSchema
{
    public Dictionary<string, GlassesModel>     Glasses;
    public Dictionary<string, GlassesCategory>  Categories;
    /// <summary>
    /// Four nested levels of string keys end in a bool flag; deserialization keeps this raw
    /// nesting, and no type in this file interprets it.
    /// </summary>
    public Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, bool>>>> Tags;
    public Dictionary<string, GlassesTagKind>   TagKinds;
}

[System.Serializable]
public class SpecKey
{
    public string   Name;
    public bool     Primary;
    public SpecKeyType  Type;
}

[System.Serializable]
public class SpecValue
{
    public string String;
    [JsonConverter(typeof(ColorConverter))]
    public Color Color;
}

/// <summary>
/// Placement is stored as separate float fields so the JSON stays flat, and the Vector3 views are
/// JsonIgnored. AngleY defaults to 180 and the scales to 1, so fields missing from the JSON give a
/// half-turn about Y and unit scale rather than zeros.
/// </summary>
[System.Serializable]
public class GlassesOffset
{
    public float PositionX;
    public float PositionY;
    public float PositionZ;

    public float AngleX;
    public float AngleY = 180;
    public float AngleZ;

    public float ScaleX = 1;
    public float ScaleY = 1;
    public float ScaleZ = 1;

    public float MetaAngleX;

    [JsonIgnore]
    public Vector3 Position => new Vector3(PositionX, PositionY, PositionZ);

    [JsonIgnore]
    public Vector3 Angles => new Vector3(AngleX, AngleY, AngleZ);
    [JsonIgnore]
    public Vector3 Scale => new Vector3(ScaleX, ScaleY, ScaleZ);
}

[System.Serializable]
public class GlassesMeasurements
{
    public float LensGap = 0.015f;
    public float LensTop = 0.007f;
    public float LensDepth = 0.001f;
    public float LensWidth = 0.050f;
    public float LensHeight = 0.030f;
    public float PantoscopicTilt = 0;
    public float WrapAngle = 0;
    [JsonIgnore]
    public Vector3 MidOrigin => new Vector3(0, 0, -LensDepth);
    /// <summary>
    /// Both lens origins sit LensDepth behind the middle on Z, half the gap to each side and
    /// LensTop up. With the defaults, left is (-0.0075, 0.007, -0.001) and right is (0.0075, 0.007,
    /// -0.001).
    /// </summary>
    [JsonIgnore]
    public Vector3 LeftOrigin => new Vector3(-LensGap / 2, LensTop, -LensDepth);
    [JsonIgnore]
    public Vector3 RightOrigin => new Vector3(LensGap / 2, LensTop, -LensDepth);
}

[System.Serializable]
public class GlassesModel : IdItem
{
    public string   Name;
    public bool     Trademark;
    public string   Subtitle;
    public string   ExtraImageUrl;
    public string   Category;
    public float    Price;
    public string   DetailsUrl;
    public string   BuyUrl;
    public GlassesOffset Offset;
    public GlassesMeasurements Measurements;
    public int      AssetBundleVersion;
    /// <summary>
    /// IntKeyDictionaryConverter turns the JSON object's keys into ints, the same key type as
    /// GlassesStyle.SpecValues.
    /// </summary>
    [JsonConverter(typeof(IntKeyDictionaryConverter<SpecKey>))]
    public Dictionary<int, SpecKey> SpecKeys;
    public GlassesStyle[] Styles;
    // size
    public string DefaultSizeName;
    public Dictionary<string, string> SizeReferences;
    [JsonIgnore]
    [System.NonSerialized]
    public Dictionary<string, GlassesModel> Sizes;
    [JsonIgnore]
    [System.NonSerialized]
    public string SizeName;

    /// <summary>
    /// Order defaults to int.MaxValue, so a model without an Order in the JSON sorts after ordered
    /// ones in an ascending sort.
    /// </summary>
    public int      Order = int.MaxValue;

    /// <summary>
    /// Appends the trademark sign when Trademark is set; for example, Name "Aero" gives "Aero™".
    /// </summary>
    [JsonIgnore]
    public string   FullName => Name + (Trademark ? "™" : "");
    /// <summary>
    /// True only when a default size name is set and the reference map has at least one entry; a
    /// null map counts as none through ?. and == true.
    /// </summary>
    [JsonIgnore]
    public bool     HasSizeReferences => !string.IsNullOrEmpty(DefaultSizeName) && SizeReferences?.Any() == true;
    /// <summary>
    /// Same test for the resolved Sizes map and this model's own SizeName, both of which are filled
    /// outside deserialization.
    /// </summary>
    [JsonIgnore]
    public bool     HasSizes => !string.IsNullOrEmpty(SizeName) && Sizes?.Any() == true;
}

[System.Serializable]
public class GlassesStyle : IProduct
{
    [JsonConverter(typeof(ColorConverter))]
    public Color    LensColor;
    public string   LensColorName;
    public string   FrameColorName;
    [JsonConverter(typeof(IntKeyDictionaryConverter<SpecValue>))]
    public Dictionary<int, SpecValue> SpecValues;
    public int      ImageVersion;
    public string   InternalName;

    [JsonIgnore]
    [System.NonSerialized]
    public GlassesModel Model;
    [JsonIgnore]
    [System.NonSerialized]
    public string   DetailsUrl;
    [JsonIgnore]
    [System.NonSerialized]
    public string   BuyUrl;

    [JsonIgnore]
    [System.NonSerialized]
    public List<(SpecKey key, SpecValue val)> Specs;
    [JsonIgnore]
    [System.NonSerialized]
    public (SpecKey key, SpecValue val) PrimarySpec;

    [JsonIgnore]
    [System.NonSerialized]
    public Dictionary<string, HashSet<string>> Tags;

    [JsonIgnore]
    [System.NonSerialized]
    public GlassesStyle BaseStyle;

    /// <summary>
    /// Reports the base style's model ID when a base is linked, so a derived style is counted under
    /// its base model. Size is "-" when the model has no size name. Model must be set, or
    /// enumerating this throws.
    /// </summary>
    public IEnumerable<(string, string)> GetAnalyticsID()
    {
        yield return ("model_id", (BaseStyle?.Model ?? Model).Id);
        yield return ("style_id", InternalName);
        yield return ("size_name", string.IsNullOrEmpty(Model.SizeName) ? "-" : Model.SizeName);
    }

    /// <summary>
    /// Joins the model name, frame colour and optional size with "__"; for example,
    /// "Aero__Black__M", or "Aero__Black" with no size.
    /// </summary>
    public string GetAnalyticsName() => string.Join("__", GetAnalyticsNameParts());

    public float GetPrice() => Model.Price;

    public string GetActionUrl() => BuyUrl;

    /// <summary>
    /// True when both styles have the same non-null base, or when either one is the other's base;
    /// &amp;&amp; binds tighter than ||. other must be non-null.
    /// </summary>
    public bool ShareBase(GlassesStyle other)
        => BaseStyle != null && BaseStyle == other.BaseStyle
        || BaseStyle == other || other.BaseStyle == this;

    private IEnumerable<string> GetAnalyticsNameParts()
    {
        yield return (BaseStyle?.Model ?? Model).Name;
        yield return FrameColorName;
        if (!string.IsNullOrEmpty(Model.SizeName))
            yield return Model.SizeName;
    }
}

[System.Serializable]
public class GlassesCategory
{
    public string Name;
    public string ImageUrl;

    [JsonIgnore]
    [System.NonSerialized]
    public string Id;

    public int      Order = int.MaxValue;

    public GlassesCategory(string id, string name = null)
    {
        Id      = id;
        Name    = name;
    }

    /// <summary>
    /// Falls back to the ID when Name is null; for example, new GlassesCategory("sun") shows "sun".
    /// </summary>
    [JsonIgnore]
    public string DisplayName => Name ?? Id;
}

[System.Serializable]
public class GlassesTagKind
{
    public string Name;
    public bool Hide;

    [JsonIgnore]
    [System.NonSerialized]
    public string Id;

    public int Order = int.MaxValue;

    public Dictionary<string, GlassesTag> Tags = new Dictionary<string, GlassesTag>();

    /// <summary>
    /// TagList is excluded from JSON and starts as an empty list, so it is non-null but empty until
    /// something fills it.
    /// </summary>
    [JsonIgnore]
    [System.NonSerialized]
    public List<GlassesTag> TagList = new List<GlassesTag>();

    public GlassesTagKind(string id, string name = null)
    {
        Id      = id;
        Name    = name;
    }

    [JsonIgnore]
    public string DisplayName => Name ?? Id;
}

[System.Serializable]
public class GlassesTag
{
    public string Name;
    public bool Hide;

    [JsonIgnore]
    [System.NonSerialized]
    public string Id;
    
    public int Order = int.MaxValue;

    public GlassesTag(string id, string name = null)
    {
        Id      = id;
        Name    = name;
    }

    [JsonIgnore]
    public string DisplayName => Name ?? Id;
}

#endregion

#region Parts

[System.Serializable]
public class PartsSchema
{
    public GlassesParts GlassesParts;
}

[System.Serializable]
public class GlassesParts
{
    public Dictionary<string, FramePartModel> FrameModels;
    public Dictionary<string, BridgePartModel> BridgeModels;
    public Dictionary<string, TemplePartModel> TempleModels;
    public LensParts LensParts;

    /// <summary>
    /// Counts frame, bridge and temple models plus lens colours, not their individual styles. For
    /// example, 2 frames, 1 bridge, 3 temples and 4 colours give 10. Any null map throws.
    /// </summary>
    [JsonIgnore]
    public int Length => FrameModels.Count + BridgeModels.Count + TempleModels.Count + LensParts.Colors.Count;

    /// <summary>
    /// Lazily chains the frame, bridge and temple model maps in that order as the common base type;
    /// lenses are not included.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<GlassesPartModel> PartModels
        => Enumerable.Empty<GlassesPartModel>()
        .Concat(FrameModels .Values)
        .Concat(BridgeModels.Values)
        .Concat(TempleModels.Values)
        ;
}

public class PartsProduct : IProduct
{
    public FramePart Frame  { get; set; }
    public BridgePart Bridge{ get; set; }
    public TemplePart Temple{ get; set; }
    public LensPart Lens    { get; set; }

    private static readonly IEnumerable<(string, string)> Empty = Enumerable.Empty<(string, string)>();

    /// <summary>
    /// Emits a model-ID and style-ID pair for each present part, prefixed by its role, then
    /// lens_id. A missing part adds nothing; for example, with no bridge only frame_*, temple_* and
    /// lens_id appear.
    /// </summary>
    public IEnumerable<(string, string)> GetAnalyticsID()
        => GetPartAnalyticsID("frame", Frame)
        .Concat(GetPartAnalyticsID("bridge", Bridge))
        .Concat(GetPartAnalyticsID("temple", Temple))
        .Concat(Lens == null ? Empty
        : new[] { ("lens_id", Lens.Id) }
        )
        ;

    /// <summary>
    /// Append returns new sequences, so the shared Empty instance is never modified. style.Model
    /// must be linked.
    /// </summary>
    internal static IEnumerable<(string, string)> GetPartAnalyticsID(string name, GlassesPartStyle style)
    {
        if (style != null)
            return Empty
                .Append((name + "_model_id", style.Model.Id))
                .Append((name + "_style_id", style.Id))
                ;
        return Empty;
    }

    public string GetAnalyticsName() => string.Join("__", GetAnalyticsNameParts());

    /// <summary>
    /// Frame and Temple are read without null checks, unlike Bridge and Lens, so both must be set
    /// before the name is built.
    /// </summary>
    private IEnumerable<string> GetAnalyticsNameParts()
    {
        yield return Frame.Name;
        if (Bridge != null)
            yield return Bridge.Name;
        yield return Temple.Name;
        if (Lens != null)
            yield return Lens.Name;
    }

    public string GetActionUrl() => "";

    /// <summary>
    /// Sums the prices of the parts that are present and treats missing ones as 0; for example,
    /// frame 50 plus temple 20 with no bridge or lens gives 70.
    /// </summary>
    public float GetPrice() => (Frame?.Price ?? 0) + (Bridge?.Price ?? 0) + (Temple?.Price ?? 0) + (Lens?.Price ?? 0);
}

[System.Serializable]
public abstract class GlassesPartModel : IdItem
{
    public string Name;
    public string Prefix;
    public int AssetBundleVersion;

    [JsonIgnore]
    public abstract string FolderName { get; }
    [JsonIgnore]
    public abstract IEnumerable<GlassesPartStyle> Parts { get; }

    /// <summary>
    /// Adds a separating space only when Prefix is non-empty, so a full name never starts with a
    /// stray space.
    /// </summary>
    [JsonIgnore]
    public string AutoPrefix => string.IsNullOrEmpty(Prefix) ? "" : Prefix + " ";
}

[System.Serializable]
public abstract class GlassesPartModel<T>
: GlassesPartModel
where T : GlassesPartStyle
{
    public Dictionary<string, T> Styles;
    public int Order = int.MaxValue;

    [JsonIgnore]
    public IEnumerable<T> OrderedStyles => Styles.Values.OrderBy(s => s.Order);

    [JsonIgnore]
    public override IEnumerable<GlassesPartStyle> Parts => OrderedStyles;
}

[System.Serializable]
public abstract class GlassesPart : IdItem
{
    public string Name;
    public float Price;
    public int Order = int.MaxValue;

    [JsonIgnore]
    public virtual string FullName => Name;
}

public abstract class GlassesPartStyle
: GlassesPart
, IAssetBundleEntry
{
    public int ImageVersion;

    [JsonIgnore]
    [System.NonSerialized]
    public GlassesPartModel Model;

    /// <summary>
    /// With Prefix "Pro" and Name "Round" this gives "Pro Round". Model must be linked before this
    /// or AssetBundleVersion is read, since both dereference it.
    /// </summary>
    [JsonIgnore]
    public override string FullName => Model.AutoPrefix + Name;
    [JsonIgnore]
    public string ImageUrl => null;
    [JsonIgnore]
    public string AssetBundleUrl => null;
    [JsonIgnore]
    public int AssetBundleVersion => Model.AssetBundleVersion;
    /// <summary>
    /// The asset name inside the bundle is the style's dictionary key, so Populate must have run
    /// before loading.
    /// </summary>
    [JsonIgnore]
    public string AssetBundleId => Id;
}

[System.Serializable]
public class FramePartModel : GlassesPartModel<FramePart>
{
    public GlassesOffset Offset;

    public override string FolderName => "FrameModels";
}

[System.Serializable]
public class BridgePartModel : GlassesPartModel<BridgePart>
{
    public override string FolderName => "BridgeModels";
}

[System.Serializable]
public class TemplePartModel : GlassesPartModel<TemplePart>
{
    public override string FolderName => "TempleModels";
}

[System.Serializable]
public class FramePart : GlassesPartStyle { }
[System.Serializable]
public class BridgePart : GlassesPartStyle { }
[System.Serializable]
public class TemplePart : GlassesPartStyle { }

public class LensParts
{
    public int AssetBundleVersion;
    public Dictionary<string, LensPart> Colors;
}

[System.Serializable]
public class LensPart : GlassesPart, IAssetBundleEntry
{
    [JsonConverter(typeof(ColorConverter))]
    public Color Color;

    [JsonIgnore]
    public string AssetBundleUrl => null;
    [JsonIgnore]
    public int AssetBundleVersion => 0;
    [JsonIgnore]
    public string AssetBundleId => Id;
}

#endregion

#region Store

[System.Serializable]
public class StoreCode
{
    public bool     Disabled;
    public bool     DebugOnly;
    public string   DatabaseId;
    public string   StorageId;

    public string   BuyLabel;
    public bool     ShowPrice;

    public SplashScreenData SplashScreen;
    public UnsupportedScreenData UnsupportedScreen;

    public bool                 MeasurementMode;
    public MeasurementStoreData Measurement;

    public bool                 FavoritesFeature;
    public FavoritesStoreData   Favorites;

    public GlassesCategory      SingleCategory;
    public Dictionary<string, CategoryRespec> RespecCategories;
    public Dictionary<string, ModelRespec> RespecGlasses;

    /// <summary>
    /// Newtonsoft converts the JSON property names of Colors and Sprites into int keys when
    /// reading.
    /// </summary>
    public Dictionary<int, Color>   Colors;
    public Dictionary<int, string>  Sprites;
}

#endregion
