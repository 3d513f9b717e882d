/*
 * Holds a brand's Firebase database and storage IDs and builds endpoint URLs from them. The static
 * builders form the same URLs from IDs supplied by any caller.
 */
using Newtonsoft.Json;
using UnityEngine;

[CreateAssetMenu(fileName = "BrandRemote", menuName = "GlassesTV/Brand Remote")]
public class BrandRemote : ScriptableObject
{
    [SerializeField]
    private string _databaseId;
    [SerializeField]
    private string _storageId;

    public string DatabaseId => _databaseId;
    public string StorageId => _storageId;

    public string DatabaseUrl => GetDatabaseUrl(DatabaseId);
    public string StorageUrl => GetStorageUrl(StorageId);
    public string StorageAccessUrl => GetStorageAccessUrl(StorageId);

    public static string GetDatabaseUrl(string databaseId) => "https://" + databaseId + ".firebaseio.com/";
    public static string GetStorageUrl(string storageId) => "gs://" + storageId + "/";
    public static string GetStorageAccessUrl(string storageId) => "https://firebasestorage.googleapis.com/v0/b/" + storageId + "/o/";
}
