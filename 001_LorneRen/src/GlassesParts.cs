/*
 * Root of the parts catalogue: frame, bridge and temple models keyed by id, plus lens colours.
 * PartModels yields frames, then bridges, then temples, lazily. PartsProduct treats positions 0 to
 * 3 of Parts as frame, bridge, temple and lens for analytics, naming and price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
public class GlassesParts {
    public Dictionary<string, FramePartModel> FrameModels;
    public Dictionary<string, BridgePartModel> BridgeModels;
    public Dictionary<string, TemplePartModel> TempleModels;
    public LensParts LensParts;

    [JsonIgnore]
    public int Length => PartModels.Count();

    [JsonIgnore]
    public IEnumerable<GlassesPartModel> PartModels {
        get {
            foreach (var frame in FrameModels.Values)
                yield return frame;
            foreach (var bridge in BridgeModels.Values)
                yield return bridge;
            foreach (var temple in TempleModels.Values)
                yield return temple;
        }
    }
}

public partial class PartsProduct : IProduct {
    public FramePart Frame {
        // Because of `as`, a part of another type at this index reads as null.
        get => Parts[0] as FramePart;
        set => Parts[0] = value;
    }

    public BridgePart Bridge {
        get => Parts[1] as BridgePart;
        set => Parts[1] = value;
    }

    public TemplePart Temple {
        get => Parts[2] as TemplePart;
        set => Parts[2] = value;
    }

    public LensPart Lens {
        get => Parts[3] as LensPart;
        set => Parts[3] = value;
    }

    public IEnumerable<(string, string)> GetAnalyticsID() {
        yield return ("product::frame", Frame.ToString());
        yield return ("product::bridge", Bridge.ToString());
        yield return ("product::temple", Temple.ToString());

        // Fix issue with prepared lens item
        var isLensColor = Lens.Name[0] == '#';
        yield return isLensColor ? ("product::lenscolor", Lens.Name) : ("product::lens", Lens.ToString());
    }

    public string GetAnalyticsName() => string.Join(" ", Parts.Select(i => i.Name));
    public string GetActionUrl() => "";
    /// <summary>
    /// The sum of all part prices.
    /// </summary>
    public float GetPrice() => Parts.Sum(i => i.Price);
}
