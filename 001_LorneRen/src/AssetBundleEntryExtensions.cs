using System;
using DevX4;
using TVRemConLib;
using UnityEngine;

public static class AssetBundleEntryExtensions
{
    /// <summary>
    /// Stores a non-null bundle in the slot, then clears Bundled so that the second Get goes
    /// straight to entry.Load.
    /// </summary>
    public static void Get<T>(this IAssetBundleEntry entry, Component owner,
        RemCon<RemAssetBundle, AssetBundle>.Slot slot, Action<T> callback) where T : UnityEngine.Object
    {
        entry.Get(owner, bundle =>
        {
            if (bundle is not null)
                slot.Value = bundle;
            entry.Bundled = false;
            entry.Get(owner, callback);
        });
    }

    /// <summary>
    /// A null callback only logs a warning. When CheckExisting fails, the callback is never
    /// invoked.
    /// </summary>
    public static void Get<T>(this IAssetBundleEntry entry, Component owner, Action<T> callback) where T : UnityEngine.Object
    {
        if (callback is null)
        {
            Debug.LogWarning("Please specify a callback");
            return;
        }
        if (!entry.Bundled)
            entry.Load(owner, () => callback(null));
        else entry.Check(owner, data =>
        {
            if (!data.CheckExisting(Main.UserData))
                return;
            // The Load path hands null to the callback; only the existing-bundle path delivers an
            // asset.
            if (owner.SetLoading(true, "asset"))
                entry.Load(owner, () => callback(null));
            else if (data.RemoteBundle is null)
                callback(null);
            else entry.Asset.Once(owner, callback);
        });
    }
}
