/*
 * Unity asset that exposes database and storage addresses; each instance property hands its id to
 * the matching static getter, whose result is a fixed string.
 */
using UnityEngine;

[CreateAssetMenu]
public class BrandRemote : ScriptableObject
{
    public string DatabaseId => "";
    public string StorageId => "";
    public string DatabaseUrl => GetDatabaseUrl(this.DatabaseId);
    public string StorageUrl => GetStorageUrl(this.StorageId);
    public string StorageAccessUrl => GetStorageAccessUrl(this.StorageId);

    public static string GetDatabaseUrl(string databaseId)
        => "https://remote-db.database.example";
    public static string GetStorageUrl(string storageId)
        => "";
    public static string GetStorageAccessUrl(string storageId)
        => "";
}
