using System;
using System.Collections;
using System.IO;
using UnityEngine.Networking;

namespace VelveRia.RequestLib
{
    public class Request
    {
        /// <summary>
        /// DOWNLOAD, the default, writes the response body to DownloadPath.
        /// </summary>
        public enum RequestMethod
        {
            DOWNLOAD,
        }

        public RequestMethod Method;
        public string URL;
        public string DownloadPath;
    }

    /// <summary>
    /// How far a request has come, from 0 to 1. Error marks a failed one.
    /// </summary>
    public class Progress
    {
        public static readonly Progress Start = new Progress(0), Complete = new Progress(1), Error = new Progress(0);

        public readonly float Value;

        public Progress(float value)
        {
            Value = value;
        }
    }

    public static class Requester
    {
        /// <summary>
        /// Fetches the URL and writes the body to DownloadPath, reporting the fraction received each
        /// frame. A failed request writes no file.
        /// </summary>
        public static IEnumerator Start(Request request, Action<Progress> progress)
        {
            using (UnityWebRequest web = UnityWebRequest.Get(request.URL))
            {
                UnityWebRequestAsyncOperation operation = web.SendWebRequest();
                while (!operation.isDone)
                {
                    progress?.Invoke(new Progress(web.downloadProgress));
                    yield return null;
                }

                if (web.result == UnityWebRequest.Result.Success)
                    File.WriteAllBytes(request.DownloadPath, web.downloadHandler.data);
            }
        }
    }
}
