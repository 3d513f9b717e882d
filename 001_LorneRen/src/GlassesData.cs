/*
 * Serializable data for one glasses frame: its product details, how its model is offset, rotated
 * and scaled, and its lens measurements, with Vector3 views built from the separate float fields.
 * The float fields carry the values through Unity and Json.NET serialization, while the JsonIgnore
 * properties are computed again on each read. GlassesModel can refer to other size entries through
 * SizeReferences; its Sizes and SizeName are runtime-only and are not read from or written to
 * JSON.
 */
using System.Collections.Generic;
using DevX4;
using UnityEngine;
using Newtonsoft.Json;
using System;

#region Classes
    [Serializable]
    public class GlassesOffset
    {
        public float PositionX;

        public float PositionY;

        public float PositionZ;

        public float AngleX;

        public float AngleY;

        public float AngleZ;

        public float ScaleX;

        public float ScaleY;

        public float ScaleZ;

        public float MetaAngleX;

        [JsonIgnore]
        public Vector3 Position => new(this.PositionX, this.PositionY, this.PositionZ);

        [JsonIgnore]
        public Vector3 Angles => new(this.AngleX, this.AngleY, this.AngleZ);

        [JsonIgnore]
        public Vector3 Scale => new(this.ScaleX, this.ScaleY, this.ScaleZ);
    }

    [Serializable]
    public class GlassesMeasurements
    {
        public float PantoscopicTilt;

        public float WrapAngle;

        public float LensGap;

        public float LensTop;

        public float LensDepth;

        public float LensWidth;

        public float LensHeight;

        /// <summary>
        /// All three origins share y = -LensDepth/2 and z = LensGap/2 and differ only in x; for
        /// LensWidth 50, LensGap 18 and LensDepth 10 they are MidOrigin (0, -5, 9), LeftOrigin
        /// (-25, -5, 9) and RightOrigin (25 + 18 = 43, -5, 9).
        /// </summary>
        [JsonIgnore]
        public Vector3 MidOrigin
            => new(0, -this.LensDepth / 2, this.LensGap / 2);

        [JsonIgnore]
        public Vector3 LeftOrigin
            => new(-this.LensWidth / 2, -this.LensDepth / 2, this.LensGap / 2);

        [JsonIgnore]
        public Vector3 RightOrigin
            => new(this.LensWidth / 2 + this.LensGap, -this.LensDepth / 2, this.LensGap / 2);
    }

    [Serializable]
    public class GlassesModel : IdItem
    {
        public string Name;

        public bool Trademark;

        public string Subtitle;

        public string ExtraImageUrl;

        public string Category;

        public float Price;

        public int Order;

        public string DetailsUrl;
        public string BuyUrl;

        /// <summary>
        /// Json.NET reads this map through the given converter with int keys; it stays null when
        /// the JSON has no such entry.
        /// </summary>
        [JsonConverter(typeof(VelveRia.IntKeyDictionaryConverter<SpecKey>))]
        public Dictionary<int, SpecKey> SpecKeys = null;

        public GlassesOffset Offset;

        public GlassesMeasurements Measurements;

        public int AssetBundleVersion;

        public GlassesStyle[] Styles;

        public string DefaultSizeName;
        public Dictionary<string, string> SizeReferences;

        [NonSerialized]
        [JsonIgnore]
        public Dictionary<string, GlassesModel> Sizes;

        [NonSerialized]
        [JsonIgnore]
        public string SizeName;

        /// <summary>
        /// For Name "Frame" and SizeName "52" this gives "Frame 52"; a null or blank SizeName gives
        /// just "Frame".
        /// </summary>
        [JsonIgnore]
        public string FullName
            => string.IsNullOrWhiteSpace(this.SizeName) ?
                this.Name :
                $"{this.Name} {this.SizeName}";

        [JsonIgnore]
        public bool HasSizeReferences => this.SizeReferences is { Count: > 0  };

        [JsonIgnore]
        public bool HasSizes => this.HasSizeReferences;
    }
#endregion
