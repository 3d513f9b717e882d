/*
 * Builds and runs HTTP calls to the Host backend and to an identity service from Unity coroutines.
 * Factory methods create an ApiRequest that holds a fixed URL and a UTF-8 body. Running its
 * Calling enumerator sends the request, parses the body with Json.NET and then calls either the
 * success or the error callback. V20 requests wrap results in a Success/Message/Data envelope that
 * V20ApiRequest unwraps, and an optional signed-in UserToken adds a Bearer header. Catalog objects
 * from V2 and V20 arrive as id-keyed dictionaries, and Prepare must be called on them before their
 * back references, sorted lists and derived URLs exist. File uploads go through Uploading, which
 * PUTs bytes to a URL the server hands out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using RestSharp.Contrib;
using VelveRia;

/// <summary>
/// Request factories are grouped by API generation: top-level members cover the version check,
/// sign-in and raw uploads, V1 factories return raw response text, and V2 and V20 factories return
/// typed objects.
/// </summary>
public static class LensonApi
{
    /// <summary>
    /// Joined by plain concatenation with the endpoint names passed to ApiRequest, so
    /// "V2getKeyData" becomes this value followed directly by that name, with no separator added.
    /// </summary>
    private const string Host = "https://functions.example/";

    /// <summary>
    /// Sign-in and refresh go to the identity service's own endpoints rather than Host, with the
    /// key as a query parameter, so these URLs go to the full-URL constructors of ApiRequest.
    /// </summary>
    private static string LoginUrl(string firebaseApiKey) => "https://identitytoolkit.googleapis.com/v1/accounts:signInWithPassword?key=" + firebaseApiKey;
    private static string RefreshUrl(string firebaseApiKey) => "https://securetoken.googleapis.com/v1/token?key=" + firebaseApiKey;

    // API


    public static ApiRequest<bool> ValidatingVersion(string version) => new ApiRequest<bool>("validateVersion", new Dictionary<object, object>
    {
        ["Version"] = version
    });



    /// <summary>
    /// Unpacks a server-issued upload target; its ContentType becomes the only request header.
    /// </summary>
    public static IEnumerator Uploading(V2.UploadUrl uploadUrl, byte[] data, Action<bool, string, string> callback) => Uploading(uploadUrl.Url, data, uploadUrl.ContentType, callback);

    /// <summary>
    /// Wraps a single content type into the header dictionary taken by the general overload, which
    /// does the actual work.
    /// </summary>
    public static IEnumerator Uploading(string signedUrl, byte[] data, string contentType, Action<bool, string, string> callback) =>
        Uploading(signedUrl, data, new Dictionary<string, string> { ["Content-Type"] = contentType }, callback);

    /// <summary>
    /// Coroutine that PUTs raw bytes to the given URL; nothing is sent until it is iterated by
    /// StartCoroutine or a similar loop. The callback receives the success flag, Unity's error text
    /// (null when there was no error) and the response body text.
    /// </summary>
    public static IEnumerator Uploading(string signedUrl, byte[] data, Dictionary<string, string> headers, Action<bool, string, string> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Put(signedUrl, data))
        {
            // Headers must be set before SendWebRequest, because Unity rejects header changes once
            // the request has started.
            foreach (var (header, value) in headers)
                request.SetRequestHeader(header, value);
            yield return request.SendWebRequest();

            // Read inside the using block because the request and its download handler are
            // disposed when the block exits.
            callback(request.result == UnityWebRequest.Result.Success, request.error, request.downloadHandler.text);
        }
    }
    /// <summary>
    /// Sends email and password as a JSON body with forcePost, so this is a POST rather than the
    /// PUT used for Host endpoints; returnSecureToken asks for the idToken and refreshToken that
    /// UserToken maps.
    /// </summary>
    public static ApiRequest<UserToken> SignIn(string firebaseApiKey, string email, string password) => new ApiRequest<UserToken>(LoginUrl(firebaseApiKey), new Dictionary<object, object>
    {
        ["email"] = email,
        ["password"] = password,
        ["returnSecureToken"] = true,
    }, true);

    /// <summary>
    /// Shape of the token refresh response, which uses snake_case names, unlike the sign-in
    /// response mapped by UserToken.
    /// </summary>
    public class UserRefresh
    {
        [JsonProperty("id_token")] public string IdToken;
        [JsonProperty("refresh_token")] public string RefreshToken;
    }

    /// <summary>
    /// Session returned by SignIn. IdToken goes into the Bearer header of V20 calls given this
    /// user, and RefreshToken feeds Refresh.
    /// </summary>
    public class UserToken
    {
        [JsonProperty("localId")] public string UserId;
        [JsonProperty("email")] public string Email;
        [JsonProperty("displayName")] public string DisplayName;
        [JsonProperty("idToken")] public string IdToken;
        [JsonProperty("refreshToken")] public string RefreshToken;

        /// <summary>
        /// Applies a refresh result in place, replacing both tokens while keeping user id, email
        /// and display name; callers pass the UserRefresh delivered to the success callback of
        /// Refresh.
        /// </summary>
        public void RefreshWith(UserRefresh refresh)
        {
            IdToken = refresh.IdToken;
            RefreshToken = refresh.RefreshToken;
        }

        /// <summary>
        /// Uses the string constructor, so the body is form-encoded POST rather than JSON. The
        /// current RefreshToken is read at construction, so a later RefreshWith does not change a
        /// request already built.
        /// </summary>
        public ApiRequest<UserRefresh> Refresh(string firebaseApiKey) => new ApiRequest<UserRefresh>(RefreshUrl(firebaseApiKey),
            "grant_type=refresh_token&refresh_token=" + RefreshToken);
    }

    /// <summary>
    /// One prepared call: URL and body bytes are fixed at construction, and the same object can be
    /// run again through Calling, each run making a new web request. T is the type the response
    /// body is parsed into.
    /// </summary>
    public class ApiRequest<T>
    {
        public readonly string Url;
        /// <summary>
        /// Encoded to UTF-8 once; for the dictionary constructors this is Json.NET's serialization,
        /// so nested dictionaries become nested JSON objects.
        /// </summary>
        public readonly byte[] PostData;

        /// <summary>
        /// True sends a POST with PostData as the raw body; false sends a PUT carrying the same
        /// body.
        /// </summary>
        private readonly bool _forcePost;
        /// <summary>
        /// Set only by the form-string constructor, where it selects the form-encoded Content-Type
        /// instead of JSON; the other constructors leave it false.
        /// </summary>
        private readonly bool _form;

        /// <summary>
        /// The string is encoded to UTF-8 and sent as is, with no further escaping of its values.
        /// </summary>
        public ApiRequest(string url, string formData)
        {
            Url = url;
            PostData = Encoding.UTF8.GetBytes(formData);
            _forcePost = true;
            _form = true;
        }
        /// <summary>
        /// Full-URL JSON constructor; forcePost chooses between POST and PUT.
        /// </summary>
        public ApiRequest(string url, Dictionary<object, object> postData, bool forcePost)
        {
            Url = url;
            PostData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(postData));
            _forcePost = forcePost;
        }

        /// <summary>
        /// Endpoint-name constructor used by every V1, V2 and V20 factory: it prefixes Host and
        /// sends a PUT with a JSON body.
        /// </summary>
        public ApiRequest(string endpoint, Dictionary<object, object> postData) : this(Host + endpoint, postData, false) { }

        /// <summary>
        /// Parses the response body into T with Json.NET; ApiRequestRaw overrides this to return
        /// the text unparsed.
        /// </summary>
        protected virtual T Convert(string text) => JsonConvert.DeserializeObject<T>(text);
        /// <summary>
        /// Public entry point without authorization; run the returned enumerator as a coroutine.
        /// </summary>
        public IEnumerator Calling(Action<T> onSuccess, Action<string, string> onError) => Calling(onSuccess, onError, null);

        /// <summary>
        /// Sends the request, waits for it, then calls onSuccess or onError. When user is given,
        /// its IdToken is sent as a Bearer token; V20ApiRequest exposes this parameter publicly.
        /// </summary>
        protected IEnumerator Calling(Action<T> onSuccess, Action<string, string> onError, UserToken user)
        {
            // The outcome is kept in locals so the callbacks run after the using block has
            // disposed the request, and a callback that throws cannot leave the request
            // undisposed.
            string error = null, response = null;
            var success = false;
            T result = default;
            // The string cast picks the string overload of Post. With forcePost, the upload
            // handler that Post sets up is replaced below by the raw bytes; otherwise Put carries
            // PostData directly.
            using (var request = _forcePost ? UnityWebRequest.Post(Url, null as string) : UnityWebRequest.Put(Url, PostData))
            {
                if (_forcePost)
                    request.uploadHandler = new UploadHandlerRaw(PostData);
                // Buffers the body so downloadHandler.text can be read after the send, for both
                // success and error responses.
                request.downloadHandler = new DownloadHandlerBuffer();
                // Set explicitly for both verbs, overriding whatever header the Post or Put helper
                // chose.
                request.SetRequestHeader("Content-Type", _form ? "application/x-www-form-urlencoded" : "application/json");

                if(user != null)
                    request.SetRequestHeader("Authorization", "Bearer " + user.IdToken);
                
                // Suspends the coroutine until the request finishes; it resumes on a later frame.
                yield return request.SendWebRequest();

                // The body is read even for failed requests, so server error text can reach
                // onError.
                response = request.downloadHandler.text;
                // Connection errors, HTTP error statuses and data processing failures all count as
                // failure here.
                if (request.result != UnityWebRequest.Result.Success)
                    error = request.error;
                else
                {
                    result = Convert(response);
                    success = true;
                }
            }

            if (success)
                onSuccess?.Invoke(result);
            else
                onError?.Invoke(error ?? "Unknown error", response == "" ? null : response);
        }
    }



    /// <summary>
    /// Request whose result is the untouched response body string, for endpoints read as raw text.
    /// </summary>
    public class ApiRequestRaw : ApiRequest<string>
    {
        public ApiRequestRaw(string endpoint, Dictionary<object, object> postData) : base(endpoint, postData) { }
        protected override string Convert(string text) => text;
    }

    /// <summary>
    /// First-generation endpoints; both send the same ApiKey and Code body and hand back unparsed
    /// text.
    /// </summary>
    public static class V1
    {
        public static ApiRequestRaw GetStore(string apiKey, string code) => new ApiRequestRaw("V1getStore", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Code"] = code,
        });

        public static ApiRequestRaw GetData(string apiKey, string code) => new ApiRequestRaw("V1getData", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Code"] = code,
        });
    }

    /// <summary>
    /// Second-generation endpoints and the catalog types they return; catalog objects need Prepare
    /// after parsing before their linked fields and sorted lists can be used.
    /// </summary>
    public static class V2
    {
        public static ApiRequest<KeyData> GetKeyData(string apiKey) => new ApiRequest<KeyData>("V2getKeyData", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
        });

        /// <summary>
        /// The models in this result are not prepared, so call Model.Prepare on each before using
        /// Colors, Sizes or Variants.
        /// </summary>
        public static ApiRequest<Dictionary<string, Model>> GetBaseModels(string apiKey) => new ApiRequest<Dictionary<string, Model>>("V2getBaseModels", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
        });

        /// <summary>
        /// Call AppData.Prepare on the result before walking categories, models or variants.
        /// </summary>
        public static ApiRequest<AppData> GetStoreAppData(string apiKey, string code) => new ApiRequest<AppData>("V2getStoreAppData", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Code"] = code,
        });

        public static ApiRequest<Model> GetBaseModel(string apiKey, string modelId) => new ApiRequest<Model>("V2getBaseModel", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["ModelId"] = modelId,
        });

        /// <summary>
        /// models is serialized as a nested JSON object under Models.
        /// </summary>
        public static ApiRequest<string> UpdateSizeInfo(string apiKey, Dictionary<string, object> models) => new ApiRequest<string>("V2updateSizeInfo", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Models"] = models,
        });

        /// <summary>
        /// Both upload-URL factories hit the same endpoint and differ by the UploadType string plus
        /// either Platform or VariantId. The resulting Url and ContentType feed the UploadUrl
        /// overload of Uploading.
        /// </summary>
        public static ApiRequest<UploadUrl> GetAssetBundleUploadUrl(string apiKey, string modelId, Platform platform) => new ApiRequest<UploadUrl>("V2getFileUploadUrl", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["UploadType"] = UploadTypeDict[UploadType.AssetBundle],
            ["ModelId"] = modelId,
            ["Platform"] = PlatformDict[platform],
        });

        public static ApiRequest<UploadUrl> GetGlbUploadUrl(string apiKey, string modelId, string variantId) => new ApiRequest<UploadUrl>("V2getFileUploadUrl", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["UploadType"] = UploadTypeDict[UploadType.Glb],
            ["ModelId"] = modelId,
            ["VariantId"] = variantId,
        });

        public static ApiRequest<string> BumpAssetBundleVersion(string apiKey, string modelId) => new ApiRequest<string>("V2bumpAssetBundleVersion", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["ModelId"] = modelId,
        });

        /// <summary>
        /// Maps UploadType to the strings sent in the UploadType field; each enum value has an
        /// entry.
        /// </summary>
        private static readonly Dictionary<UploadType, string> UploadTypeDict = new Dictionary<UploadType, string>
        {
            [UploadType.Image] = "image",
            [UploadType.AssetBundle] = "assetbundle",
            [UploadType.Glb] = "glb",
        };
        /// <summary>
        /// Platform names sent in the Platform field; RuntimePlatformDict below uses the same
        /// strings to pick entries of Model.AssetBundleUrls.
        /// </summary>
        public static readonly Dictionary<Platform, string> PlatformDict = new Dictionary<Platform, string>
        {
            [Platform.Windows] = "Windows",
            [Platform.Android] = "Android",
            [Platform.iOS] = "iOS",
        };
        /// <summary>
        /// Lists only the Windows editor, Android and iPhone player, so GetAssetBundleUrl throws
        /// KeyNotFoundException on any other runtime platform.
        /// </summary>
        public static readonly Dictionary<RuntimePlatform, string> RuntimePlatformDict = new Dictionary<RuntimePlatform, string>
        {
            [RuntimePlatform.WindowsEditor] = "Windows",
            [RuntimePlatform.Android] = "Android",
            [RuntimePlatform.IPhonePlayer] = "iOS",
        };

        public enum UploadType
        {
            Image,
            Glb,
            AssetBundle
        }

        public enum Platform
        {
            Windows,
            Android,
            iOS,
        }

        public class KeyData
        {
            public string Description;
            public bool WriteAccess;
            public string[] Codes;
        }

        /// <summary>
        /// Target for a PUT through Uploading; ContentType is sent as the Content-Type header.
        /// </summary>
        public class UploadUrl
        {
            public string Url;
            public string ContentType;
        }

        public class AppData
        {
            public Dictionary<string, TagCategory> TagCategories;
            public Dictionary<string, Category> Categories;
            public Dictionary<string, Model> Models;

            /// <summary>
            /// Models go first, so each Category.Models list holds models whose colors, sizes and
            /// variants are already linked and sorted; Category.Prepare itself only reads
            /// CategoryId, Order and Name, which come straight from JSON.
            /// </summary>
            public void Prepare()
            {
                // A model whose CategoryId is absent from Categories makes Model.Prepare throw
                // KeyNotFoundException.
                foreach (var model in Models.Values)
                    model.Prepare(Categories);
                foreach (var category in Categories.Values)
                    category.Prepare(Models);
                foreach (var tagCategory in TagCategories.Values)
                    tagCategory.Prepare();
            }
        }

        public class Category
        {
            public string Id;
            public string Name;
            public int Order;
            /// <summary>
            /// Filled only by Prepare and null until then.
            /// </summary>
            [NonSerialized, JsonIgnore] public IReadOnlyList<Model> Models;

            public void Prepare(Dictionary<string, Model> models)
            {
                // Selects models whose CategoryId equals this Id, sorted by Order with ties broken
                // by Name; for example, Orders 2, 1, 1 with names B, Z, A give A, Z, B.
                Models = models.Values.Where(m => m.CategoryId == Id).OrderBy(m => m.Order).ThenBy(m => m.Name).ToList();
            }    
        }

        public class ModelColor
        {
            public string Id;
            public string Name;
            public Color Color;
            public int Order;
            /// <summary>
            /// Back reference set by Model.Prepare; the variant queries below throw
            /// NullReferenceException until it is set.
            /// </summary>
            [NonSerialized, JsonIgnore] public Model Model;

            /// <summary>
            /// Variants of this color in the sorted Model.Variants order, evaluated lazily on each
            /// enumeration.
            /// </summary>
            [JsonIgnore] public IEnumerable<ModelVariant> Sizes => Model.Variants.Where(v => v.ColorId == Id);
            /// <summary>
            /// First variant combining this color with the given size, or null when no variant has
            /// that combination.
            /// </summary>
            public ModelVariant WithSizeOrDefault(ModelSize size) => Sizes.FirstOrDefault(v => v.SizeId == size.Id);
        }

        public class ModelSize
        {
            public string Id;
            public string ShortName;
            public GlassesMeasurements Measurements;
            public GlassesOffset Offset;
            public int Order;
            [NonSerialized, JsonIgnore] public Model Model;

            /// <summary>
            /// Mirror of ModelColor.Sizes: the variants with this size across all colors.
            /// </summary>
            [JsonIgnore] public IEnumerable<ModelVariant> Colors => Model.Variants.Where(v => v.SizeId == Id);
            public ModelVariant WithColorOrDefault(ModelColor color) => Colors.FirstOrDefault(v => v.ColorId == color.Id);
        }

        public class TagCategory
        {
            public string Id;
            public string Name;
            public int Order;
            
            [JsonProperty("Tags")] public Dictionary<string, Tag> TagDict;
            /// <summary>
            /// Live view over the deserialized dictionary's values, in dictionary order rather than
            /// sorted by Order.
            /// </summary>
            [JsonIgnore] public IEnumerable<Tag> Tags => TagDict.Values;

            public void Prepare()
            {
            }
        }

        public class Tag
        {
            public string Id;
            public string Name;
            public int Order;
        }

        /// <summary>
        /// The IProduct members read price and action URL from the owning model, so they need
        /// Prepare to have set Model, Color and Size.
        /// </summary>
        public class ModelVariant : IProduct
        {
            public string Id;
            public string ColorId;
            public string SizeId;
            public int ImageVersion;
            public string ImageUrl;
            public string GlbUrl;
            public int Order;
            public Dictionary<string, Dictionary<string, bool>> TagIds; // Key is tag category, value is dictionary (set) of tags

            [NonSerialized, JsonIgnore] public Model Model;
            [NonSerialized, JsonIgnore] public ModelColor Color;
            [NonSerialized, JsonIgnore] public ModelSize Size ;
            
            /// <summary>
            /// Yields two analytics pairs: the model id first, then the variant id.
            /// </summary>
            public IEnumerable<(string name, string value)> GetAnalyticsID()
            {
                yield return ("model_id", Model.Id);
                yield return ("style_id", Id);
            }
            /// <summary>
            /// Joins the three names with double underscores; for example, model Aria, color Black
            /// and size M give Aria__Black__M.
            /// </summary>
            public string GetAnalyticsName() => Model.Name + "__" + Color.Name + "__" + Size.ShortName;
            public float GetPrice() => Model.Price;
            public string GetActionUrl() => Model.Url;
        }

        public class Model
        {
            public string Id;
            public string Name;
            public string Subtitle;
            public string CategoryId;
            public string Url;
            public int Order;
            public float Price;
            public int AssetBundleVersion;
            /// <summary>
            /// Keyed by the platform strings of RuntimePlatformDict.
            /// </summary>
            public Dictionary<string, string> AssetBundleUrls;
            [JsonProperty("Colors")] public Dictionary<string, ModelColor> ColorDict;
            [JsonProperty("Sizes")] public Dictionary<string, ModelSize> SizeDict;
            [JsonProperty("Variants")] public Dictionary<string, ModelVariant> VariantDict;

            /// <summary>
            /// Colors, Sizes and Variants stay null until Prepare builds them.
            /// </summary>
            [JsonIgnore] public IReadOnlyList<ModelColor> Colors;
            [JsonIgnore] public IReadOnlyList<ModelSize> Sizes;
            [JsonIgnore] public IReadOnlyList<ModelVariant> Variants;

            [NonSerialized, JsonIgnore] public Category Category;

            /// <summary>
            /// True when at least two sizes exist; Skip(1).Any() stops after the second element
            /// instead of counting the whole list.
            /// </summary>
            [JsonIgnore] public bool IsMultisize => Sizes.Skip(1).Any();

            /// <summary>
            /// Must run before the sorted lists, back references or IsMultisize are used. Linking
            /// happens before sorting because the variant order reads each variant's Color and
            /// Size.
            /// </summary>
            public void Prepare(Dictionary<string, Category> categories = null)
            {
                foreach (var color in ColorDict.Values)
                    color.Model = this;
                foreach (var size in SizeDict.Values)
                    size.Model = this;
                foreach (var variant in VariantDict.Values)
                {
                    variant.Model = this;
                    // A ColorId or SizeId with no matching entry throws KeyNotFoundException, so
                    // variants may reference only ids present in the same model's Colors and
                    // Sizes.
                    variant.Color = ColorDict[variant.ColorId];
                    variant.Size = SizeDict[variant.SizeId];
                }

                Colors = ColorDict.Values.OrderBy(c => c.Order).ThenBy(c => c.Name).ToList();
                Sizes = SizeDict.Values.OrderBy(s => s.Order).ThenBy(s => s.ShortName).ToList();
                // Sorts by variant Order, then color order, size order, color name and size short
                // name. For example, two variants that both have Order 0 and colors with Order 2
                // and 1 put the Order 1 color first.
                Variants = VariantDict.Values.OrderBy(v => v.Order).ThenBy(v => v.Color.Order).ThenBy(v => v.Size.Order).ThenBy(v => v.Color.Name).ThenBy(v => v.Size.ShortName).ToList();
                // Without categories, Category keeps its previous value; with them, a missing
                // CategoryId throws KeyNotFoundException.
                if(categories != null)
                    Category = categories[CategoryId];
            }

            /// <summary>
            /// Both dictionary lookups throw KeyNotFoundException when the running platform or its
            /// URL entry is missing.
            /// </summary>
            public string GetAssetBundleUrl() => AssetBundleUrls[RuntimePlatformDict[Application.platform]];
        }
    }

    /// <summary>
    /// Newer endpoints whose responses come in a Success/Message/Data envelope, with catalog types
    /// whose image and asset bundle URLs come from an Asset on each variant.
    /// </summary>
    public static class V20
    {
        /// <summary>
        /// Query parameter that SplitUrl strips from asset URLs and returns separately as a number.
        /// </summary>
        private const string UrlVersionQueryName = "version";

        /// <summary>
        /// Lowercase platform names, used both to choose a variant's asset file and for the
        /// Platform field of form submissions; unlike the V2 table, this one includes WebGL.
        /// </summary>
        public static readonly Dictionary<RuntimePlatform, string> RuntimePlatformDict = new Dictionary<RuntimePlatform, string>
        {
            [RuntimePlatform.WindowsEditor] = "windows",
            [RuntimePlatform.Android] = "android",
            [RuntimePlatform.IPhonePlayer] = "ios",
            [RuntimePlatform.WebGLPlayer] = "webgl",
        };

        /// <summary>
        /// Every V20 endpoint is parsed into this envelope; Success false routes Message to onError
        /// even though the HTTP call itself succeeded.
        /// </summary>
        public class ApiResponse<T>
        {
            public bool Success;
            public string Message;
            public T Data;
        }

        /// <summary>
        /// Prefixes the endpoint with V20, so "getStoreContent" is sent to Host followed by
        /// V20getStoreContent, and unwraps the envelope before callers see the result.
        /// </summary>
        public class V20ApiRequest<T> : ApiRequest<ApiResponse<T>>
        {
            public V20ApiRequest(string endpoint, Dictionary<object, object> postData) : base("V20" + endpoint, postData) { }

            /// <summary>
            /// onSuccess gets only Data. onError gets (null, Message) for a refused call and
            /// (transport error, message) for an HTTP failure. Passing user adds the Bearer header.
            /// </summary>
            public IEnumerator Calling(Action<T> onSuccess, Action<string, string> onError, UserToken user = null) => base.Calling(response =>
            {
                if (response.Success)
                    onSuccess?.Invoke(response.Data);
                else
                    onError?.Invoke(null, response.Message);
            }, (error, response) =>
            {
                string message;
                try
                {
                    // For HTTP errors the body may still be an envelope, and its Message is
                    // preferred over the raw text.
                    message = Convert(response).Message;
                }
                catch
                {
                    // When the body fails to parse, the raw body is passed on instead.
                    message = response;
                }
                onError?.Invoke(error, message);
            }, user);
        }

        public static V20ApiRequest<Asset> RecacheAsset(string apiKey, string assetId) => new V20ApiRequest<Asset>("recacheAsset", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Id"] = assetId
        });

        /// <summary>
        /// The result carries the URL and headers for a PUT; its Uploading method takes the local
        /// file path.
        /// </summary>
        public static V20ApiRequest<AssetFileUploadData> UploadAssetFile(string apiKey, string assetId, string fileName) => new V20ApiRequest<AssetFileUploadData>("uploadAssetFile", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Id"] = assetId,
            ["FileName"] = fileName
        });

        public class AssetFileUploadData
        {
            public string Url;
            public Dictionary<string, string> Headers;

            /// <summary>
            /// File.ReadAllBytes runs when this method is called, not when the coroutine is
            /// iterated, because only the inner Uploading is an iterator. A missing file therefore
            /// throws at the call, and the whole file stays in memory during the upload. The
            /// server's Headers replace the single Content-Type that the other overloads send.
            /// </summary>
            public IEnumerator Uploading(string filePath, Action<bool, string, string> callback) => LensonApi.Uploading(Url, File.ReadAllBytes(filePath), Headers, callback);
        }

        /// <summary>
        /// Splits a URL into the URL without its version query parameter and that parameter's
        /// number. Null or unparsable input, including a relative URL, gives (null, -1), and a
        /// missing or non-numeric version gives -1 with the cleaned URL. For example, a URL ending
        /// in ?version=7&amp;size=2 yields the same URL ending in ?size=2, plus 7.
        /// </summary>
        private static (string cacheUrl, long version) SplitUrl(string url)
        {
            Uri parsedUrl;
            try
            {
                parsedUrl = new Uri(url);
            }
            catch
            {
                return (null, -1);
            }

            var query = HttpUtility.ParseQueryString(parsedUrl.Query);
            if (!long.TryParse(query.Get(UrlVersionQueryName), out long version))
                version = -1;
            query.Remove(UrlVersionQueryName);
            return (new UriBuilder(parsedUrl) { Query = query.ToString() }.ToString(), version);
        }

        /// <summary>
        /// Asset attached to a V20 variant; ModelVariant.Prepare passes its ImageUrl and the
        /// FileUrls entry for the running platform through SplitUrl.
        /// </summary>
        public class Asset
        {
            public string Id;
            public string Name;
            public string ImageUrl;
            public Dictionary<string, string> FileUrls;
            public GlassesMeasurements Measurements;
            public GlassesOffset NativeOffset;
        }

        /// <summary>
        /// Catalog returned by GetStoreContent; the JSON calls the models Frames. Prepare links
        /// models first, as AppData does, but a model whose category is absent here keeps a null
        /// Category instead of throwing.
        /// </summary>
        public class StoreContent
        {
            public Dictionary<string, Category> Categories;
            [JsonProperty("Frames")] public Dictionary<string, Model> Models;

            public void Prepare()
            {
                foreach (var model in Models.Values)
                    model.Prepare(Categories);
                foreach (var category in Categories.Values)
                    category.Prepare(Models);
            }
        }

        /// <summary>
        /// Prepare must run before Colors or Sprites are read, and both forms must be present for
        /// it to succeed.
        /// </summary>
        public class Store
        {
            public string Id;
            public bool Enabled;
            public string Code;
            public bool Measurements;
            public bool Favorites;
            public bool ScreenCapture;
            public bool WatermarkCaptures;
            public string ActionLabel;
            public bool ShowPrice;
            public bool DebugOnly;
            public bool HideMeasurementValues;
            public StoreForm MeasurementsForm;
            public StoreForm FavoritesForm;
            [JsonProperty("Colors")] public Dictionary<string, StoreColor> ColorDict;
            [JsonProperty("Sprites")] public Dictionary<string, StoreSprite> SpriteDict;

            /// <summary>
            /// Keyed by the integer form of the JSON keys and filled by Prepare.
            /// </summary>
            [NonSerialized, JsonIgnore] public Dictionary<int, StoreColor> Colors;
            [NonSerialized, JsonIgnore] public Dictionary<int, StoreSprite> Sprites;

            public void Prepare()
            {
                MeasurementsForm.Prepare();
                FavoritesForm.Prepare();
                // JSON object keys are strings, so they are parsed to int, and entries with no
                // Color are dropped. For example, key "3" with a null Color and key "5" with a
                // value leave only 5. A non-numeric key throws FormatException.
                Colors = ColorDict.Where(kv => kv.Value.Color.HasValue).ToDictionary(kv => int.Parse(kv.Key), kv => kv.Value);
                // Same rule for sprites: only entries with a Url are kept.
                Sprites = SpriteDict.Where(kv => kv.Value.Url != null).ToDictionary(kv => int.Parse(kv.Key), kv => kv.Value);
            }
        }

        public class StoreForm
        {
            public string FormTitle;
            public string FormText;
            public string FormButtonLabel;
            public string SuccessTitle;
            public string SuccessText;
            public string SuccessBottomText;
            [JsonProperty("Fields")] public Dictionary<string, StoreFormField> FieldDict;

            [NonSerialized, JsonIgnore] public IReadOnlyList<StoreFormField> Fields;
            [NonSerialized, JsonIgnore] public InfoPanelData Prompt;
            [NonSerialized, JsonIgnore] public InfoPanelData Success;

            public void Prepare()
            {
                // Fields sorted by ascending Order; equal orders keep dictionary order because
                // OrderBy is stable.
                Fields = FieldDict.Values.OrderBy(v => v.Order).ToList();
                // Prompt and Success are built once here, so text changed later on this object
                // does not reach them.
                Prompt = new InfoPanelData
                {
                    Title = FormTitle,
                    Message = FormText
                };
                Success = new InfoPanelData
                {
                    Title = SuccessTitle,
                    Message = SuccessText
                };
            }
        }

        public class StoreFormField
        {
            public string Id;
            public string Label;
            public int Order;
            [JsonIgnore] public bool Required => true;
            [JsonIgnore] public ContentType Type => ContentType.String;

            public enum ContentType
            {
                String,
                Integer,
                Name,
                Email,
                Phone,
            }
        }

        public class StoreColor
        {
            public string Id;
            /// <summary>
            /// Nullable, so Store.Prepare can skip entries that carry no color.
            /// </summary>
            public Color? Color;
        }

        public class StoreSprite
        {
            public string Id;
            public string Url;
        }

        public class TagCategory
        {
            public string Id;
            public string Name;
            public int Order;
            
            [JsonProperty("Tags")] public Dictionary<string, Tag> TagDict;
            [JsonIgnore] public IEnumerable<Tag> Tags => TagDict.Values;

            public void Prepare()
            {
            }
        }

        public class Tag
        {
            public string Id;
            public string Name;
            public int Order;
        }

        public class Category
        {
            public string Id;
            public string Name;
            public int Order;
            [NonSerialized, JsonIgnore] public IReadOnlyList<Model> Models;

            public void Prepare(Dictionary<string, Model> models)
            {
                Models = models.Values.Where(m => m.CategoryId == Id).OrderBy(m => m.Order).ThenBy(m => m.Name).ToList();
            }    
        }

        public class ModelColor
        {
            public string Id;
            public string Name;
            public Color Color;
            public int Order;
            [NonSerialized, JsonIgnore] public Model Model;

            [JsonIgnore] public IEnumerable<ModelVariant> Sizes => Model.Variants.Where(v => v.ColorId == Id);
            public ModelVariant WithSizeOrDefault(ModelSize size) => Sizes.FirstOrDefault(v => v.SizeId == size.Id);
        }

        public class ModelSize
        {
            public string Id;
            public string SimpleName;
            public string FullName;
            public int Order;
            [NonSerialized, JsonIgnore] public Model Model;

            [JsonIgnore] public IEnumerable<ModelVariant> Colors => Model.Variants.Where(v => v.SizeId == Id);
            public ModelVariant WithColorOrDefault(ModelColor color) => Colors.FirstOrDefault(v => v.ColorId == color.Id);
        }

        /// <summary>
        /// Unlike the V2 variant, this one can override price and action URL, and it owns an Asset
        /// from which Prepare derives image and bundle URLs with their versions.
        /// </summary>
        public class ModelVariant : IProduct
        {
            public string Id;
            public string ColorId;
            public string SizeId;
            public string ActionUrl;
            /// <summary>
            /// Null means the model's Price applies.
            /// </summary>
            public int? Price;
            public int Order;
            public Asset Asset;
            [NonSerialized, JsonIgnore] public Model Model;
            [NonSerialized, JsonIgnore] public ModelColor Color;
            [NonSerialized, JsonIgnore] public ModelSize Size;
            [NonSerialized, JsonIgnore] public Dictionary<string, HashSet<string>> TagIds; // Key is tag category, value is set of tags
            
            /// <summary>
            /// These four fields are derived by Prepare, not read from JSON; a null URL with
            /// version -1 means no usable URL was found.
            /// </summary>
            [JsonIgnore] public string ImageUrl;
            [JsonIgnore] public long ImageVersion;
            [JsonIgnore] public string AssetBundleUrl;
            [JsonIgnore] public long AssetBundleVersion;

            public IEnumerable<(string name, string value)> GetAnalyticsID()
            {
                yield return ("model_id", Model.Id);
                yield return ("style_id", Id);
            }
            public string GetAnalyticsName() => Model.Name + "__" + Color.Name + "__" + Size.SimpleName;
            /// <summary>
            /// For example, Price 120 returns 120f, and a null Price falls back to Model.Price.
            /// </summary>
            public float GetPrice() => Price ?? Model.Price;
            public string GetActionUrl() => ActionUrl ?? Model.ActionUrl;
            /// <summary>
            /// Called by Model.Prepare for each variant after Model, Color and Size are set. A null
            /// Asset, or a platform with no FileUrls entry, gives a null URL and version -1.
            /// </summary>
            public void Prepare()
            {
                (ImageUrl, ImageVersion) = SplitUrl(Asset?.ImageUrl);

                (AssetBundleUrl, AssetBundleVersion) = SplitUrl(Asset?.FileUrls.GetValueOrDefault(RuntimePlatformDict.GetValueOrDefault(Application.platform) ?? ""));
            }
        }

        /// <summary>
        /// Differs from the V2 model in that sizes sort by SimpleName, the action URL lives here,
        /// asset data lives on the variants, and an unknown category is tolerated.
        /// </summary>
        public class Model
        {
            public string Id;
            public string Name;
            public string ActionUrl;
            public float Price;
            public string CategoryId;
            public int Order;
            [JsonProperty("Colors")] public Dictionary<string, ModelColor> ColorDict;
            [JsonProperty("Sizes")] public Dictionary<string, ModelSize> SizeDict;
            [JsonProperty("Variants")] public Dictionary<string, ModelVariant> VariantDict;

            [JsonIgnore] public IReadOnlyList<ModelColor> Colors;
            [JsonIgnore] public IReadOnlyList<ModelSize> Sizes;
            [JsonIgnore] public IReadOnlyList<ModelVariant> Variants;

            [NonSerialized, JsonIgnore] public Category Category;

            [JsonIgnore] public bool IsMultisize => Sizes.Skip(1).Any();

            /// <summary>
            /// Links and sorts like the V2 Model.Prepare, and each variant also derives its URLs
            /// once its Color and Size are set.
            /// </summary>
            public void Prepare(Dictionary<string, Category> categories = null)
            {
                foreach (var color in ColorDict.Values)
                    color.Model = this;
                foreach (var size in SizeDict.Values)
                    size.Model = this;
                foreach (var variant in VariantDict.Values)
                {
                    variant.Model = this;
                    variant.Color = ColorDict[variant.ColorId];
                    variant.Size = SizeDict[variant.SizeId];
                    variant.Prepare();
                }

                Colors = ColorDict.Values.OrderBy(c => c.Order).ThenBy(c => c.Name).ToList();
                Sizes = SizeDict.Values.OrderBy(s => s.Order).ThenBy(s => s.SimpleName).ToList();
                Variants = VariantDict.Values
                    .OrderBy(v => v.Order)
                    .ThenBy(v => v.Color.Order)
                    .ThenBy(v => v.Size.Order)
                    .ThenBy(v => v.Color.Name)
                    .ThenBy(v => v.Size.SimpleName)
                    .ToList();
                // TryGetValue leaves Category unset when CategoryId has no match.
                if(categories != null && categories.TryGetValue(CategoryId, out var category))
                    Category = category;
            }
        }

        // Request Functions

        public static V20ApiRequest<StoreContent> GetStoreContent(string apiKey, string storeId) => new V20ApiRequest<StoreContent>("getStoreContent", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["StoreId"] = storeId,
        });

        /// <summary>
        /// The resulting Store needs Prepare before its forms, colors or sprites are used.
        /// </summary>
        public static V20ApiRequest<Store> GetStoreByCode(string apiKey, string code) => new V20ApiRequest<Store>("getStoreByCode", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["Code"] = code
        });

        /// <summary>
        /// platform must be one of the four keys of RuntimePlatformDict, or building the body
        /// throws KeyNotFoundException. fieldValues and measurements become nested JSON objects,
        /// and encodedImage is sent as a plain string.
        /// </summary>
        public static V20ApiRequest<object> SubmitMeasurementsForm(string apiKey, string storeId, Dictionary<string, string> fieldValues, RuntimePlatform platform, Dictionary<string, float> measurements, string frameId, string variantId, string encodedImage) => new V20ApiRequest<object>("submitMeasurementsForm", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["StoreId"] = storeId,
            ["FieldValues"] = fieldValues,
            ["Platform"] = RuntimePlatformDict[platform],
            ["Measurements"] = measurements,
            ["FrameId"] = frameId,
            ["VariantId"] = variantId,
            ["EncodedImage"] = encodedImage,
        });

        /// <summary>
        /// Same envelope and platform rule as the measurements form; favorites is sent as a JSON
        /// object of objects holding booleans.
        /// </summary>
        public static V20ApiRequest<object> SubmitFavoritesForm(string apiKey, string storeId, Dictionary<string, string> fieldValues, RuntimePlatform platform, Dictionary<string, Dictionary<string, bool>> favorites) => new V20ApiRequest<object>("submitFavoritesForm", new Dictionary<object, object>
        {
            ["ApiKey"] = apiKey,
            ["StoreId"] = storeId,
            ["FieldValues"] = fieldValues,
            ["Platform"] = RuntimePlatformDict[platform],
            ["Favorites"] = favorites,
        });
    }
}
