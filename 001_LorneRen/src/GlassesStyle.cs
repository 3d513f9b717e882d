/*
 * Catalogue style entries and their lookup tables. GlassesStyle carries serialized colours and
 * spec values, plus runtime-only fields such as Model, URLs, Specs, PrimarySpec, Tags and
 * BaseStyle, which must be filled after loading. Its product methods read those runtime fields.
 * Category, tag kind and tag entries keep Id outside JSON and build DisplayName from Name and Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VelveRia;
using UnityEngine;

[Serializable]
public class GlassesStyle : IProduct {
    public Color LensColor;
    public string LensColorName;
    public string FrameColorName;
    /// <summary>
    /// The converter lets the JSON hold integer keys.
    /// </summary>
    [JsonConverter(typeof(IntKeyDictionaryConverter<SpecValue>))]
    public Dictionary<int, SpecValue> SpecValues;
    public int ImageVersion;
    public string InternalName;
    
    [NonSerialized, JsonIgnore] public GlassesModel Model;

    [NonSerialized, JsonIgnore]
    public string DetailsUrl;

    [NonSerialized, JsonIgnore]
    public string BuyUrl;

    [NonSerialized, JsonIgnore]
    public List<(SpecKey, SpecValue)> Specs;

    [NonSerialized, JsonIgnore]
    public (SpecKey, SpecValue) PrimarySpec;

    [NonSerialized, JsonIgnore]
    public Dictionary<string, HashSet<string>> Tags;

    [NonSerialized, JsonIgnore]
    public GlassesStyle BaseStyle;

    /// <summary>
    /// Yields four fixed entries, then one per tag kind sorted by key. Tags must be set before
    /// enumeration reaches that loop.
    /// </summary>
    public IEnumerable<(string, string)> GetAnalyticsID() {
        yield return ("product::style", Model.Id);
        yield return ("product::lenscolor", LensColorName);
        yield return ("product::framecolor", FrameColorName);
        yield return ("product::gender", Model.Category);

        foreach (var attr in Tags.ToList().OrderBy(i => i.Key))
            yield return ($"product::tag:{attr.Key}", attr.Value.Join());
    }

    /// <summary>
    /// A null primary spec value leaves only the model name, followed by a trailing space.
    /// </summary>
    public string GetAnalyticsName() => $"{Model.Name} {PrimarySpec.Item2?.String}";
    public float GetPrice() => Model.Price;
    public string GetActionUrl() => BuyUrl;

    /// <summary>
    /// True when both styles have the same lens and frame colour names and the same spec values key
    /// for key. The spec values are compared by their string and colour.
    /// </summary>
    public bool ShareBase(GlassesStyle other)
    {
        // The equal counts, together with every key of this style being found in the other, prove
        // that both key sets are the same.
        return LensColorName == other.LensColorName &&
               FrameColorName == other.FrameColorName &&
               SpecValues.Count == other.SpecValues.Count &&
               SpecValues.Keys.All(i =>
                   other.SpecValues.ContainsKey(i) && SpecValues[i].String == other.SpecValues[i].String && SpecValues[i].Color == other.SpecValues[i].Color
               );
    }
}

[Serializable]
public class GlassesCategory {
    public string Name;

    [NonSerialized, JsonIgnore]
    public string Id;

    [JsonIgnore]
    public string DisplayName => Name.Fallback(Id);

    public string ImageUrl;
    public int Order;
}

[Serializable]
public class GlassesTagKind {
    public string Name;
    [NonSerialized, JsonIgnore]
    public string Id;
    [NonSerialized, JsonIgnore]
    public List<GlassesTag> TagList;

    public bool Hide;
    public int Order;
    public Dictionary<string, GlassesTag> Tags;

    [JsonIgnore]
    public string DisplayName => Name.Fallback(Id);
}

[Serializable]
public class GlassesTag {
    public string Name;
    [NonSerialized, JsonIgnore]
    public string Id;
    [JsonIgnore]
    public string DisplayName => Name.Fallback(Id);

    public bool Hide;
    public int Order;
}
