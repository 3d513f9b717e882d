/*
 * Unity asset that stores one API asset's data; SetAsset refreshes its identity and fitting fields
 * from an API record and timestamps the refresh.
 */
using System;
using static LensonApi.V20;
using UnityEngine;

[CreateAssetMenu(menuName = "LensonAPI/API Asset")]
public class ApiAsset : ScriptableObject
{
    public ApiLink ApiLink;
    public long LastUpdate;

    public string Id;
    public string Name;
    public Texture2D Image;
    public GameObject Prefab;

    public GlassesOffset Offset;
    public GlassesMeasurements Measurements;

    /// <summary>
    /// Image, Prefab and ApiLink are not changed here.
    /// </summary>
    public void SetAsset(Asset asset)
    {
        LastUpdate = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        Id = asset.Id;
        Name = asset.Name;
        Offset = asset.NativeOffset;
        Measurements = asset.Measurements;
    }
}
