using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace VelveRia
{
    /// <summary>
    /// Reads and writes a Dictionary with int keys as a JSON object, whose keys are strings.
    /// </summary>
    public class IntKeyDictionaryConverter<T> : JsonConverter<Dictionary<int, T>>
    {
        public override Dictionary<int, T> ReadJson(JsonReader reader, Type objectType, Dictionary<int, T> existingValue, bool hasExistingValue, JsonSerializer serializer)
            => serializer.Deserialize<Dictionary<string, T>>(reader)?.ToDictionary(pair => int.Parse(pair.Key), pair => pair.Value);

        public override void WriteJson(JsonWriter writer, Dictionary<int, T> value, JsonSerializer serializer)
            => serializer.Serialize(writer, value.ToDictionary(pair => pair.Key.ToString(), pair => pair.Value));
    }
}
