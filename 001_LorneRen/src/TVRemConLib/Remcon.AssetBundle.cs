/*
 * Specializes the remote-content cache for Unity asset bundles. A bundle is downloaded to a local
 * path with a DOWNLOAD request, later opened from that file asynchronously, and released by
 * unloading it.
 */
#pragma warning disable 0162
using System;
using System.Collections;
using System.Xml.Serialization;
using VelveRia;
using VelveRia.RequestLib;
using UnityEngine;

namespace TVRemConLib
{
    public class RemAssetBundle : RemCon<RemAssetBundle, AssetBundle>
    {
        protected override string TempName
        {
            get
            {
                return ".assetbundle";
            }
        }

        protected override string CacheName
        {
            get
            {
                return ".cache";
            }
        }

        protected override void Free(AssetBundle data)
        {
            // Passing false unloads only the bundle itself, so assets already loaded from it stay
            // alive for whoever holds them.
            data.Unload(false);
        }

        protected override IEnumerator SavingToDisk(string url, string localPath, Action<Progress> progress)
        {
            yield return Requester.Start(new Request
            {
                Method = Request.RequestMethod.DOWNLOAD,
                URL = url,
                DownloadPath = localPath
            }, progress);
        }

        protected override IEnumerator LoadingFromDisk(string localPath, Action<AssetBundle> result)
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(localPath);
            yield return request;
            // Unity gives a null assetBundle when the file cannot be loaded, so the callback can
            // receive null.
            if (null != result)
            {
                result(request.assetBundle);
            }
        }
    }
}
#pragma warning restore 0162
