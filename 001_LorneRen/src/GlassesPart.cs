/*
 * Catalogue data model deserialized with Newtonsoft.Json. Each model groups styles by id. Each
 * style refers back through Model, which isn't serialized and must be assigned after loading,
 * because every URL and version property on a style reads through it. Paths are built as
 * FolderName/AutoPrefix/kind/Id. Example: a frame model with AutoPrefix P and style S gives
 * "Frames/P/Images/S.png".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VelveRia;
using UnityEngine;

[Serializable]
public abstract class GlassesPartModel : IdItem {
    [JsonIgnore]
    public string AutoPrefix => Prefix.Fallback(Id);

    [JsonIgnore]
    public abstract string FolderName { get; }

    [JsonIgnore]
    public abstract IEnumerable<GlassesPartStyle> Parts { get; }

    public string Name;
    public string Prefix;
    public int AssetBundleVersion;
}

[Serializable]
public abstract class GlassesPartModel<T> : GlassesPartModel where T : GlassesPartStyle {
    [JsonIgnore]
    public IEnumerable<T> OrderedStyles => Styles.Values.OrderBy(i => i.Order).ThenBy(i => i.Id);

    [JsonIgnore]
    public override IEnumerable<GlassesPartStyle> Parts => OrderedStyles;

    public int Order;
    public Dictionary<string, T> Styles;
}

[Serializable]
public abstract class GlassesPart : IdItem {
    [JsonIgnore]
    public virtual string FullName => $"{Name} {GetType().Name}";

    public string Name;
    public float Price;
    public int Order;

    public override string ToString() => Id;
}

public abstract class GlassesPartStyle : GlassesPart, IAssetBundleEntry {
    [JsonIgnore]
    public override string FullName => $"{Model.Name} {GetType().Name}";

    [JsonIgnore]
    public string ImageUrl => $"{Model.FolderName}/{Model.AutoPrefix}/Images/{Id}.png";

    [JsonIgnore]
    public string AssetBundleUrl => $"{Model.FolderName}/{Model.AutoPrefix}/AssetBundle/{Id}.ab";

    [JsonIgnore]
    public int AssetBundleVersion => Model.AssetBundleVersion;

    /// <summary>
    /// Same string as AssetBundleUrl.
    /// </summary>
    [JsonIgnore]
    public string AssetBundleId => $"{Model.FolderName}/{Model.AutoPrefix}/AssetBundle/{Id}.ab";

    public int ImageVersion;

    [NonSerialized, JsonIgnore]
    public GlassesPartModel Model;
}

[Serializable]
public class FramePartModel : GlassesPartModel<FramePart> {
    public override string FolderName => "Frames";

    public GlassesOffset Offset;
}

[Serializable]
public class BridgePartModel : GlassesPartModel<BridgePart> {
    public override string FolderName => "Bridges";
}

[Serializable]
public class TemplePartModel : GlassesPartModel<TemplePart> {
    public override string FolderName => "Temples";
}

[Serializable]
public class FramePart : GlassesPartStyle { }

[Serializable]
public class BridgePart : GlassesPartStyle { }

[Serializable]
public class TemplePart : GlassesPartStyle { }

[Serializable]
public class LensPart : GlassesPart, IAssetBundleEntry {
    /// <summary>
    /// Lens parts load no bundle. Their URL and id are fixed strings, and their version is 0.
    /// </summary>
    [JsonIgnore]
    public string AssetBundleUrl => "Requires::nothing";

    [JsonIgnore]
    public int AssetBundleVersion => 0;

    [JsonIgnore]
    public string AssetBundleId => "Requires::nothing";

    public Color Color;
}

/// <summary>
/// The lens colours of the parts catalogue, keyed by id.
/// </summary>
[Serializable]
public class LensParts {
    public int AssetBundleVersion;
    public Dictionary<string, LensPart> Colors;
}
