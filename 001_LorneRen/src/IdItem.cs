/*
 * Base for items stored in JSON dictionaries keyed by id; Populate copies each key into its item's
 * non-serialized Id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

#region basic classes

public abstract class IdItem
{
    [NonSerialized]
    [JsonIgnore]
    public string Id;

    public static void Populate<T>(Dictionary<string, T> dict) where T : IdItem
    {
        foreach (string key in dict.Keys)
            dict[key].Id = key;
    }
}

#endregion
