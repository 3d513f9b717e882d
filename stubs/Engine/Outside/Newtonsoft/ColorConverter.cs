// Stand-in for Newtonsoft.Json.Converters.ColorConverter (outside code): UnityEngine.Color read and written as {r,g,b,a}.
using System;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Converters
{
    public class ColorConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(UnityEngine.Color) || objectType == typeof(UnityEngine.Color?);

        /// <summary>JSON null gives a default Color (or null for a Color?); missing channels are 0.</summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return objectType == typeof(UnityEngine.Color) ? new UnityEngine.Color() : null;
            JObject o = JObject.Load(reader);
            return new UnityEngine.Color((float?)o["r"] ?? 0, (float?)o["g"] ?? 0, (float?)o["b"] ?? 0, (float?)o["a"] ?? 0);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var c = (UnityEngine.Color)value;
            new JObject { ["r"] = c.r, ["g"] = c.g, ["b"] = c.b, ["a"] = c.a }.WriteTo(writer);
        }
    }
}
