/*
 * JSON-mapped store configuration pieces: overrides for categories, models and styles, settings
 * for measurement and favorites forms, and user detail fields. Nullable fields stay null when the
 * JSON leaves them out, so an unset value differs from false or zero.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class CategoryRespec
{
    public string Name;
    public bool? Hide;
}

[Serializable]
public class MeasurementStoreData
{
    public bool HideValues;
    public string Endpoint;
    public string SpreadsheetId;
    public bool ReplaceFields;
    public Dictionary<string, UserDetailsField> DetailsFields;
    public FormData FormData;
}

[Serializable]
public class FavoritesStoreData
{
    public string Endpoint;
    public FormData FormData;
}

[Serializable]
public class FormData
{
    public InfoPanelData Prompt;
    public InfoPanelData Success;
    public string SuccessBottomText;
    /// <summary>
    /// Left out of both Unity and JSON serialization, so it only holds values set at runtime.
    /// </summary>
    [NonSerialized, JsonIgnore] public string SendEndpoint;
}

[Serializable]
public class InfoPanelData
{
    public string ImageUrl;
    public string Title;
    public string Message;
}

[Serializable]
public class UserDetailsField
{
    public enum ContentType
    {
        String,
        Integer,
        Name,
        Email,
        Phone,
    }

    public string Name;
    public ContentType Type;
    public bool Required;

    /// <summary>
    /// Like SendEndpoint, it is never read from or written to JSON.
    /// </summary>
    [NonSerialized, JsonIgnore] public string Id;
}

[Serializable]
public class ModelRespec
{
    public string Name;
    public string Subtitle;
    public float? Price;
    public bool? Hide;
    public bool? InSingleCategory;
    public string DetailsUrl;
    public string BuyUrl;
    public Dictionary<string, StyleRespec> Styles;
}

[Serializable]
public class StyleRespec
{
    public string DetailsUrl;
    public string BuyUrl;
    /// <summary>
    /// Keys are ints, read and written through IntKeyDictionaryConverter.
    /// </summary>
    [JsonConverter(typeof(VelveRia.IntKeyDictionaryConverter<SpecValue>))]
    public Dictionary<int, SpecValue> SpecValues;
}
