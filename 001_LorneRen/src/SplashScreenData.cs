using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SplashScreenData {
    public enum SizeType {
        None, // Default such as under dev
        FillFit, // Image fits in the screen wrt the image ratio
        StretchFit, // Image is stretched to fill the entire screen regardless of the ratio
        CenterFull, // Image stays at the center of the screen with full size of width and height
        CenterHalf, // Image is placed on the center of the screen with maximum size in width
    }

    /// <summary>
    /// A plain colour struct, so JSON can carry r, g, b and a directly as fields.
    /// </summary>
    public struct TColor {
        public float r, g, b, a;
    }

    [JsonIgnore]
    public Color BackgroundColor =>
        new Color(_backgroundColor.r, _backgroundColor.g, _backgroundColor.b, _backgroundColor.a);

    [JsonProperty("BackgroundColor")]
    public TColor _backgroundColor;

    public bool Enabled;
    public string ImageUrl;

    public SizeType PhoneSize;
    public SizeType TabletSize;
}
