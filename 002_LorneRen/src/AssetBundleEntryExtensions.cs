/*
 * Fetches an asset bundle through RemCon, keyed by the entry's URL and version, then loads the
 * asset named by AssetBundleId as type T and passes it to the callback. If the fetch fails, the
 * callback receives null instead.
 */
using UnityEngine;
using TVRemConLib;

public static class AssetBundleEntryExtensions
{
    public static void Get<T>(this IAssetBundleEntry entry, Component owner, RemCon<RemAssetBundle, AssetBundle>.Slot slot, System.Action<T> callback)
        where T : Object
    {
        RemCon<RemAssetBundle, AssetBundle>.Get(owner, slot, entry.AssetBundleUrl, entry.AssetBundleVersion,
            new RemCon<RemAssetBundle, AssetBundle>.Callback(
            bundle =>
            {
                T obj = bundle.LoadAsset<T>(entry.AssetBundleId);
                // A missing asset is logged together with every asset name in the bundle, but the
                // callback still runs with null, so callers see the same null as on a failed
                // fetch.
                if (obj == null)
                {
                    Debug.LogError($"Object not found in asset bundle: {entry.AssetBundleId}");
                    Debug.LogError($"Bundle contents:\n{string.Join("\n", bundle.GetAllAssetNames())}");
                }
                callback?.Invoke(obj);
            },
            () =>
            {
                callback?.Invoke(null);
            }));
    }

    public static void Get<T>(this IAssetBundleEntry entry, Component owner, System.Action<T> callback)
        where T : Object
    {
        entry.Get(owner, slot: null, callback);
    }
}
