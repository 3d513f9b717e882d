#pragma warning disable 0162
using System;
using System.Collections;
using VelveRia;
using VelveRia.RequestLib;
using UnityEngine;

namespace TVRemConLib
{
    public class RemTexture : RemCon<RemTexture, Texture2D>
    {
        protected override string TempName
        {
            get
            {
                return ".texture";
            }
        }

        protected override string CacheName
        {
            get
            {
                return ".cache";
            }
        }

        protected override void Free(Texture2D data)
        {
            // Destroying the texture releases the engine object, so any component still showing it
            // loses its image.
            Destroy(data);
        }

        protected override IEnumerator SavingToDisk(string url, string localPath, Action<Progress> progress)
        {
            // No Method is set, so the request's default method applies, unlike the asset bundle
            // variant, which asks for DOWNLOAD.
            yield return Requester.Start(new Request
            {
                URL = url,
                DownloadPath = localPath,
            }, progress);
        }

        protected override IEnumerator LoadingFromDisk(string localPath, Action<Texture2D> result)
        {
            using WWW www = new WWW("file://" + localPath);
            yield return www;

            // The callback is invoked without a null check, so callers must always pass one. A file
            // that could not be read gives null.
            result(string.IsNullOrEmpty(www.error) ? www.texture : null);
        }
    }
}
#pragma warning restore 0162
