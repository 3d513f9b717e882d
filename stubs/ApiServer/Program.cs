// Stand-in of the catalogue back end, the sign-in/token service, signed-upload storage and file downloads that the API clients call, served on 127.0.0.1 from data.json.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--port");
            using Server server = Server.Start(int.Parse(at >= 0 ? args[at + 1] : Environment.GetEnvironmentVariable("LORNEREN_API_PORT") ?? "5080"));
            Console.WriteLine("Serving on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>A request the server turns down, with its HTTP status.</summary>
    class Refused : Exception
    {
        public readonly int Status;
        public Refused(int status, string message) : base(message) => Status = status;
    }

    /// <summary>
    /// Requests arrive as /host/path?query (the original host as the first segment). Answers are
    /// computed from data.json and from what earlier requests stored.
    /// </summary>
    public sealed class Server : IDisposable
    {
        const string Storage = "storage.example/", Files = "files.example/";

        static readonly (Regex Path, string Endpoint, string BodyAs)[] Routes = new (string, string, string)[]
        {
            ("functions.example/(?<Endpoint>\\w+)", null, null),
            ("identitytoolkit.googleapis.com/v1/accounts:signInWithPassword", "signIn", null),
            ("securetoken.googleapis.com/v1/token", "token", null),
            ("api.example/sdk/(?<Version>[^/]+)", "sdk", null),
            ("api.example/framesjson", "V1getStore", null),
            ("files.example/(?<Code>[^/]+)\\.framesinformation\\.json", "V1getData", null),
            ("api.example/noauth/key/(?<ApiKey>[^/]+)", "V2getKeyData", null),
            ("api.example/base", "V2getBaseModels", null),
            ("api.example/v2/base/(?<ModelId>[^/]+)", "V2getBaseModel", null),
            ("api.example/v2/code25/(?<Code>[^/]+)", "V2getStoreAppData", null),
            ("api.example/model", "V2updateSizeInfo", "Models"),
            ("api.example/v2/upload/(?<ModelId>[^/]+)/(?<UploadType>[^/]+)/(?<Target>[^/]+)", "V2getFileUploadUrl", null),
            ("api.example/v2/model/(?<ModelId>[^/]+)", "V2bumpAssetBundleVersion", null),
            ("api.example/v20/code25/(?<Code>[^/]+)", "V20getStoreByCode", null),
            ("api.example/v20/contents/(?<StoreId>[^/]+)", "V20getStoreContent", null),
            ("api.example/v20/formresponse/measurements", "V20submitMeasurementsForm", null),
            ("api.example/v20/formresponse/favorites", "V20submitFavoritesForm", null),
            ("api.example/v20/asset/(?<Id>[^/]+)", "V20recacheAsset", null),
            ("api.example/v20/asset/(?<Id>[^/]+)/file/(?<FileName>[^/]+)", "V20uploadAssetFile", null),
        }.Select(r => (new Regex("^" + r.Item1 + "$"), r.Item2, r.Item3)).ToArray();

        /// <summary>Dictionaries whose entries get their key as Id in an answer.</summary>
        static readonly HashSet<string> IdDicts = new() { "Categories", "TagCategories", "Tags", "Models", "Frames", "Colors", "Sizes", "Variants", "Sprites", "Fields" };

        readonly HttpListener _listener = new();
        readonly JObject _data;
        readonly Dictionary<string, (string Email, DateTime Expires)> _idTokens = new();
        readonly Dictionary<string, string> _refreshTokens = new();
        readonly Dictionary<string, (string Path, string ContentType, DateTime Expires, Action Stored)> _signed = new();
        readonly Dictionary<string, byte[]> _files = new();
        readonly List<JObject> _responses = new();

        public string BaseUrl { get; }

        public static Server Start(int port) => new(port);

        Server(int port)
        {
            _data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            foreach (JProperty f in ((JObject)_data["Files"]).Properties())
                _files[Files + f.Name] = f.Value.Type == JTokenType.String ? Convert.FromBase64String((string)f.Value) : Encoding.UTF8.GetBytes(f.Value.ToString(Formatting.None));
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() => _listener.Close();

        async Task Listen()
        {
            while (_listener.IsListening)
                try
                {
                    HttpListenerContext context = await _listener.GetContextAsync();
                    _ = Task.Run(() => Serve(context));
                }
                catch (Exception e) when (e is HttpListenerException or ObjectDisposedException) { }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            using var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            string url = request.RawUrl;
            int q = url.IndexOf('?');
            string path = Uri.UnescapeDataString(url[1..(q < 0 ? url.Length : q)]);
            NameValueCollection query = HttpUtility.ParseQueryString(q < 0 ? "" : url[q..]);
            (int status, string type, byte[] answer) reply;
            lock (_data)
            {
                var (route, match) = Routes.Select(r => (r, r.Path.Match(path))).FirstOrDefault(r => r.Item2.Success);
                reply = match == null ? Stored(request.HttpMethod, path, query["signature"], body.ToArray(), request.ContentType)
                    : Call(route.Endpoint ?? match.Groups["Endpoint"].Value, () => Args(body.ToArray(), route.BodyAs, query, match), path.StartsWith("functions."), request.Headers["Authorization"]);
            }
            context.Response.StatusCode = reply.status;
            context.Response.ContentType = reply.type;
            context.Response.OutputStream.Write(reply.answer);
            context.Response.Close();
        }

        /// <summary>The request's values by name: the body (JSON or form), key= and code25= of the query, and the path's parts.</summary>
        static JObject Args(byte[] body, string bodyAs, NameValueCollection query, Match match)
        {
            string text = Encoding.UTF8.GetString(body).Trim();
            JToken parsed = text.StartsWith("{") ? JObject.Parse(text) : text == "" ? new JObject() : Form(HttpUtility.ParseQueryString(text));
            JObject args = bodyAs == null ? (JObject)parsed : new JObject { [bodyAs] = parsed };
            foreach (var (name, arg) in new[] { ("key", "ApiKey"), ("code25", "Code") })
                if (query[name] != null)
                    args[arg] = query[name];
            foreach (Group g in match.Groups.Values.Skip(1).Where(g => g.Name != "Endpoint"))
                args[g.Name] = g.Value;
            return args;
        }

        static JObject Form(NameValueCollection form) => new(form.AllKeys.Select(k => new JProperty(k, form[k])));

        (int, string, byte[]) Call(string endpoint, Func<JObject> args, bool lenson, string authorization)
        {
            bool auth = endpoint is "signIn" or "token", v20 = endpoint.StartsWith("V20");
            try
            {
                if (authorization != null && !auth)
                    CheckIdToken(authorization);
                JToken answer = auth ? Auth(endpoint, args()) : Dispatch(endpoint, args());
                answer = endpoint.StartsWith("V1") ? answer.DeepClone() : WithIds(answer.DeepClone());
                if (v20)
                    answer = new JObject { ["Success"] = true, ["Message"] = null, ["Data"] = answer };
                return answer is JValue value && !lenson ? Text(200, value.ToString()) : Json(200, answer);
            }
            catch (Exception e) when (e is Refused or JsonException or FormatException or InvalidCastException or NullReferenceException)
            {
                int status = (e as Refused)?.Status ?? 400;
                // Sign-in and token errors carry only a code and a message here, while Firebase
                // Auth's error object also holds an errors list.
                return auth ? Json(status, new JObject { ["error"] = new JObject { ["code"] = status, ["message"] = e.Message } })
                    : v20 ? Json(status, new JObject { ["Success"] = false, ["Message"] = e.Message, ["Data"] = null })
                    : Text(status, e.Message);
            }
        }

        static (int, string, byte[]) Json(int status, JToken answer) => (status, "application/json", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
        static (int, string, byte[]) Text(int status, string answer) => (status, "text/plain", Encoding.UTF8.GetBytes(answer));

        JToken Dispatch(string endpoint, JObject a)
        {
            string S(string name) => (string)a.GetValue(name, StringComparison.OrdinalIgnoreCase);
            string key = S("ApiKey");
            switch (endpoint)
            {
                case "validateVersion":
                case "sdk":
                    bool supported = _data["SdkVersions"].Values<string>().Contains(S("Version"));
                    return supported || endpoint == "validateVersion" ? supported : $"SDK version {S("Version")} is not supported";
                case "V1getStore":
                case "V1getData":
                    return Find(Store(key, S("Code"))["V1"], endpoint[5..], "document");
                case "V2getKeyData":
                    return Key(key);
                case "V2getBaseModels":
                    Key(key);
                    return Models(((JObject)_data["Models"]).Properties().Select(p => p.Name), false);
                case "V2getBaseModel":
                    Key(key);
                    return Model(S("ModelId"), false);
                case "V2getStoreAppData":
                    JObject store = Store(key, S("Code"));
                    return new JObject { ["TagCategories"] = _data["TagCategories"], ["Categories"] = Categories(store), ["Models"] = Models(store["Models"].Values<string>(), false) };
                case "V20getStoreByCode":
                    JObject settings = (JObject)Store(key, S("Code")).DeepClone();
                    settings.Remove("Models");
                    settings.Remove("V1");
                    settings["Code"] = S("Code");
                    return settings;
                case "V20getStoreContent":
                    store = Store(key, StoreCode(S("StoreId")));
                    return new JObject { ["Categories"] = Categories(store), ["Frames"] = Models(store["Models"].Values<string>(), true) };
                case "V20submitMeasurementsForm":
                case "V20submitFavoritesForm":
                    string form = endpoint[9..^4];
                    store = Store(key, StoreCode(S("StoreId")));
                    if (!(bool)(store[form] ?? false))
                        throw new Refused(403, $"The {form.ToLower()} form is not enabled for store {store["Id"]}");
                    var response = new JObject(a.Properties().Where(p => p.Name != "ApiKey")) { ["Id"] = (_responses.Count + 1).ToString(), ["Form"] = form };
                    _responses.Add(response);
                    return response;
            }
            Writer(key);
            switch (endpoint)
            {
                case "V2updateSizeInfo":
                    int count = 0;
                    foreach (JProperty sizes in ((JObject)a["Models"]).Properties())
                        foreach (JProperty size in ((JObject)sizes.Value).Properties())
                        {
                            Find(Find(_data["Models"], sizes.Name, "model")["Sizes"], size.Name, "size").Merge(size.Value);
                            count++;
                        }
                    return $"Updated {count} sizes";
                case "V2getFileUploadUrl":
                    string modelId = S("ModelId"), target = S("Platform") ?? S("VariantId") ?? S("Target");
                    JObject m = Find(_data["Models"], modelId, "model");
                    return S("UploadType")?.ToLower() switch
                    {
                        "assetbundle" => Sign($"models/{modelId}/{target}", "application/octet-stream", url => ((JObject)(m["AssetBundleUrls"] ??= new JObject()))[target] = url),
                        "glb" when Find(m["Variants"], target, "variant") is JObject variant => Sign($"models/{modelId}/{target}.glb", "model/gltf-binary", url => variant["GlbUrl"] = url),
                        _ => throw new Refused(400, "Unknown upload type " + S("UploadType")),
                    };
                case "V2bumpAssetBundleVersion":
                    JObject model = Find(_data["Models"], S("ModelId"), "model");
                    return model["AssetBundleVersion"] = (int)model["AssetBundleVersion"] + 1;
                case "V20recacheAsset":
                    JObject asset = Find(_data["Assets"], S("Id"), "asset");
                    asset["Version"] = (int)asset["Version"] + 1;
                    return Asset(S("Id"));
                case "V20uploadAssetFile":
                    asset = Find(_data["Assets"], S("Id"), "asset");
                    string file = S("FileName");
                    JObject signed = Sign($"assets/{S("Id")}/{file}", "application/octet-stream", url =>
                    {
                        asset["Files"][file] = url;
                        asset["Version"] = (int)asset["Version"] + 1;
                    });
                    return new JObject { ["Url"] = signed["Url"], ["Headers"] = new JObject { ["Content-Type"] = signed["ContentType"] } };
            }
            throw new Refused(404, "Unknown endpoint " + endpoint);
        }

        /// <summary>A model in the V2 shape, or in the V20 frame shape with each variant's asset.</summary>
        JObject Model(string id, bool frame)
        {
            var model = (JObject)Find(_data["Models"], id, "model").DeepClone();
            model["Id"] = id;
            foreach (JObject variant in model["Variants"].Values())
            {
                string asset = (string)variant["Asset"];
                variant.Remove("Asset");
                if (frame && asset != null)
                    variant["Asset"] = Asset(asset);
            }
            if (frame)
            {
                model["ActionUrl"] = model["Url"];
                foreach (JObject size in model["Sizes"].Values())
                    size["SimpleName"] = size["ShortName"];
            }
            return model;
        }

        JObject Models(IEnumerable<string> ids, bool frames) => new(ids.Select(id => new JProperty(id, Model(id, frames))));

        /// <summary>The categories that the store's models name.</summary>
        JObject Categories(JObject store) => new(store["Models"].Values<string>().Select(id => (string)_data["Models"][id]["CategoryId"]).Distinct()
            .Select(id => new JProperty(id, Find(_data["Categories"], id, "category"))));

        /// <summary>An asset with its file and image URLs carrying its version as version=.</summary>
        JObject Asset(string id)
        {
            JObject asset = Find(_data["Assets"], id, "asset");
            string Versioned(JToken url) => url + "?version=" + asset["Version"];
            return new JObject
            {
                ["Id"] = id, ["Name"] = asset["Name"], ["ImageUrl"] = Versioned(asset["Image"]),
                ["FileUrls"] = new JObject(((JObject)asset["Files"]).Properties().Select(f => new JProperty(f.Name, Versioned(f.Value)))),
                ["Measurements"] = asset["Measurements"], ["NativeOffset"] = asset["NativeOffset"],
            };
        }

        /// <summary>A signed storage URL for one object and content type; a PUT there stores the body and calls stored with the object's URL.</summary>
        JObject Sign(string path, string contentType, Action<string> stored)
        {
            string signature = NewToken();
            _signed[signature] = (Storage + path, contentType, DateTime.UtcNow.AddMinutes(15), () => stored("https://" + Storage + path));
            return new JObject { ["Url"] = $"https://{Storage}{path}?signature={signature}", ["ContentType"] = contentType };
        }

        (int, string, byte[]) Stored(string method, string path, string signature, byte[] body, string contentType)
        {
            if (method != "PUT")
                return _files.TryGetValue(path, out byte[] file) ? (200, "application/octet-stream", file) : Text(404, "NoSuchKey: " + path);
            if (!_signed.TryGetValue(signature ?? "", out var signed) || signed.Path != path || signed.Expires < DateTime.UtcNow)
                return Text(403, "SignatureDoesNotMatch: the URL is not signed for this object, or it has expired");
            if (signed.ContentType != contentType)
                return Text(403, $"SignatureDoesNotMatch: the URL is signed for Content-Type {signed.ContentType}, not {contentType}");
            _files[path] = body;
            signed.Stored();
            return Text(200, "");
        }

        JToken Auth(string endpoint, JObject a)
        {
            if ((string)a["ApiKey"] != (string)_data["SignInKey"])
                throw new Refused(400, "API key not valid. Please pass a valid API key.");
            string email;
            if (endpoint == "signIn")
            {
                email = (string)a["email"];
                JObject user = _data["Users"][email ?? ""] as JObject ?? throw new Refused(400, "EMAIL_NOT_FOUND");
                if ((string)user["Password"] != (string)a["password"])
                    throw new Refused(400, "INVALID_PASSWORD");
                (string id, string refresh) = Issue(email);
                // The ID token is a random hex string, not the signed JWT that Firebase Auth
                // issues, so a client finds no claims in it.
                return new JObject { ["kind"] = "identitytoolkit#VerifyPasswordResponse", ["localId"] = user["Id"], ["email"] = email, ["displayName"] = user["DisplayName"], ["idToken"] = id, ["registered"] = true, ["refreshToken"] = refresh, ["expiresIn"] = _data["TokenLifetime"].ToString() };
            }
            if ((string)a["grant_type"] != "refresh_token")
                throw new Refused(400, "INVALID_GRANT_TYPE");
            // A refresh token is dropped once it is used, so it works only once here, whereas
            // Firebase refresh tokens stay valid after a refresh.
            if (!_refreshTokens.Remove((string)a["refresh_token"] ?? "", out email))
                throw new Refused(400, "INVALID_REFRESH_TOKEN");
            (string idToken, string refreshToken) = Issue(email);
            // Lacks the project_id field that the Secure Token API's refresh answer also carries.
            return new JObject { ["expires_in"] = _data["TokenLifetime"].ToString(), ["token_type"] = "Bearer", ["refresh_token"] = refreshToken, ["id_token"] = idToken, ["user_id"] = _data["Users"][email]["Id"] };
        }

        (string, string) Issue(string email)
        {
            string id = NewToken(), refresh = NewToken();
            _idTokens[id] = (email, DateTime.UtcNow.AddSeconds((int)_data["TokenLifetime"]));
            _refreshTokens[refresh] = email;
            return (id, refresh);
        }

        void CheckIdToken(string authorization)
        {
            if (!authorization.StartsWith("Bearer ") || !_idTokens.TryGetValue(authorization[7..], out var token) || token.Expires < DateTime.UtcNow)
                throw new Refused(401, "Invalid token: the ID token is expired or unknown");
        }

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLower();

        JObject Key(string key) => _data["Keys"][key ?? ""] as JObject ?? throw new Refused(403, "Unknown API key");

        void Writer(string key)
        {
            if (!(bool)Key(key)["WriteAccess"])
                throw new Refused(403, "The API key has no write access");
        }

        /// <summary>The store with that code, if the key may read it.</summary>
        JObject Store(string key, string code)
        {
            JObject keyData = Key(key), store = Find(_data["Stores"], code, "store code");
            if (!keyData["Codes"].Values<string>().Contains(code))
                throw new Refused(403, $"The API key has no access to store {code}");
            return store;
        }

        string StoreCode(string storeId) => ((JObject)_data["Stores"]).Properties().FirstOrDefault(p => (string)p.Value["Id"] == storeId)?.Name
            ?? throw new Refused(404, "Unknown store " + storeId);

        static JObject Find(JToken dict, string id, string what) => dict?[id ?? ""] as JObject ?? throw new Refused(404, $"Unknown {what} {id}");

        static JToken WithIds(JToken answer)
        {
            foreach (JProperty dict in (answer as JContainer)?.Descendants().OfType<JProperty>().Where(p => IdDicts.Contains(p.Name) && p.Value is JObject).ToList() ?? new())
                foreach (JProperty entry in ((JObject)dict.Value).Properties())
                    if (entry.Value is JObject item)
                        item["Id"] ??= entry.Name;
            return answer;
        }
    }
}
