// Stand-in for UnityEngine.Networking (UnityWebRequest, its handlers) and UnityEngine.WWW: real http(s) requests through HttpClient and file:// reads, on background tasks the frame loop waits for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends one request. When the environment variable LORNEREN_API_SERVER is set (read per request), an
    /// http(s) URL goes to $LORNEREN_API_SERVER/&lt;original host&gt;&lt;original path and query&gt; instead.
    /// </summary>
    internal sealed class Transfer
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public long Code, Received, Expected = -1;
        public string Reason, Error;
        public byte[] Body;
        public Task Task;

        public static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("LORNEREN_API_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.Scheme != "http" && uri.Scheme != "https")
                return url;
            return server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }

        /// <summary>Starts the request; the body goes to the download handler before the task completes.</summary>
        public Transfer(string url, string method, byte[] body, IEnumerable<KeyValuePair<string, string>> headers, DownloadHandler handler)
        {
            var list = headers.ToList();
            Task = Task.Run(async () =>
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) ReadFile(url);
                else await Send(Redirect(url), method, body, list);
                if (handler != null) handler.m_Data = Body;
            });
        }

        void ReadFile(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (File.Exists(path))
            {
                Body = File.ReadAllBytes(path);
                Code = 200;
            }
            else
                Error = "Cannot connect to destination host";
        }

        async Task Send(string url, string method, byte[] body, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                    message.Content = new ByteArrayContent(body);
                foreach (var (name, value) in headers)
                    if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content ??= new ByteArrayContent(new byte[0]);
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(value);
                    }
                    else
                        message.Headers.TryAddWithoutValidation(name, value);
                using HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead);
                Expected = response.Content.Headers.ContentLength ?? -1;
                var buffer = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    var chunk = new byte[16384];
                    for (int n; (n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0; Received += n)
                        buffer.Write(chunk, 0, n);
                }
                Body = buffer.ToArray();
                Reason = response.ReasonPhrase;
                Code = (long)response.StatusCode;
            }
            catch (Exception e)
            {
                Error = e.InnerException is SocketException { SocketErrorCode: SocketError.HostNotFound }
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Transfer m_Transfer;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        /// <summary>The string is URL-encoded and sent as a form body; a null or empty one sends no body.</summary>
        public static UnityWebRequest Post(string uri, string postData) =>
            MakePost(uri, string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData)), "application/x-www-form-urlencoded");

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            MakePost(uri, Encoding.UTF8.GetBytes(string.Join("&", formFields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))), "application/x-www-form-urlencoded");

        static UnityWebRequest MakePost(string uri, byte[] body, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), body == null ? null : new UploadHandlerRaw(body) { contentType = contentType });

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));

        /// <summary>
        /// The name and value are stored without checks; Unity throws an exception for a null or
        /// empty header name.
        /// </summary>
        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        /// <summary>
        /// Each call starts a new transfer and drops the old one; Unity throws an
        /// InvalidOperationException when a request that was already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var headers = new Dictionary<string, string>(m_Headers);
            if (uploadHandler?.contentType != null && !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                headers["Content-Type"] = uploadHandler.contentType;
            m_Transfer = new Transfer(url, method, uploadHandler?.data, headers, downloadHandler);
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone => m_Transfer != null && m_Transfer.Task.IsCompleted;

        /// <summary>
        /// Only InProgress, ConnectionError, ProtocolError and Success come out here; Unity can
        /// also report DataProcessingError when a download handler fails, but this stub never does.
        /// </summary>
        public Result result => !isDone ? Result.InProgress
            : m_Transfer.Error != null ? Result.ConnectionError
            : m_Transfer.Code >= 400 ? Result.ProtocolError : Result.Success;

        public string error => !isDone ? null
            : m_Transfer.Error ?? (m_Transfer.Code >= 400 ? $"HTTP/1.1 {m_Transfer.Code} {m_Transfer.Reason}" : null);

        public long responseCode => isDone ? m_Transfer.Code : 0;

        public float downloadProgress => m_Transfer == null ? -1 : isDone ? 1
            : m_Transfer.Expected > 0 ? (float)m_Transfer.Received / m_Transfer.Expected : 0;

        /// <summary>
        /// Empty in this stub, so nothing is released and the handlers are not disposed; Unity's
        /// Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => m_IsDone = () => request.isDone;
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    /// <summary>The old request class: a GET of a URL, yieldable until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Transfer m_Transfer;

        public WWW(string url)
        {
            this.url = url;
            m_Transfer = new Transfer(url, "GET", null, new Dictionary<string, string>(), null);
        }

        public string url { get; }
        public bool isDone => m_Transfer.Task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public float progress => isDone ? 1 : 0;

        public string error => !isDone ? null
            : m_Transfer.Error ?? (m_Transfer.Code >= 400 ? $"{m_Transfer.Code} {m_Transfer.Reason}" : null);

        public byte[] bytes => isDone ? m_Transfer.Body ?? new byte[0] : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        /// <summary>A new texture of the PNG's size, or null when the bytes are not a PNG.</summary>
        public Texture2D texture => Texture2D.PngSize(bytes) is (int w, int h) ? new Texture2D(w, h) : null;

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);

        public void Dispose() { }
    }
}
