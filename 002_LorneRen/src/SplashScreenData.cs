/*
 * JSON-mapped splash screen settings: on or off, image URL, a sizing mode per device type, and a
 * background color.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SplashScreenData
{
    public enum SizeType
    {
        None,
        FillFit,
        StretchFit,
        CenterFull,
        CenterHalf,
    }
    public struct TColor
    {
        public float r, g, b, a;
    }

    [JsonProperty("BackgroundColor")] public TColor _backgroundColor;

    public bool Enabled;
    public string ImageUrl;
    public SizeType PhoneSize;
    public SizeType TabletSize;

    /// <summary>
    /// Built from the JSON BackgroundColor fields and itself left out of serialization.
    /// </summary>
    [JsonIgnore]
    public Color BackgroundColor => new Color(_backgroundColor.r, _backgroundColor.g, _backgroundColor.b, _backgroundColor.a);
}
