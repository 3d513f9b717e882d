using LensonApi.V20;
using LensonFaceLib;
using UnityEngine;

#pragma warning disable 649
[CreateAssetMenu(menuName = "LensonAPI/API Asset")]
public class ApiAsset : ScriptableObject {
    public ApiLink ApiLink;
    public long LastUpdate;

    public string Id;
    public string Name;
    public Texture2D Image;
    public GameObject Prefab;
    public GlassesOffset Offset;
    public GlassesMeasurements Measurements;

    /// <summary>
    /// Copies only the id, the name and the version. The other fields are left as they are.
    /// </summary>
    public void SetAsset(Asset asset) {
        Id = asset.AssetId;
        Name = asset.AssetName;
        LastUpdate = asset.Version;
    }
}
#pragma warning restore 649
