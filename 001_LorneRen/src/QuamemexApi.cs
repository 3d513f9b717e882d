/*
 * Builds and runs HTTP calls from Unity coroutines and holds the JSON models they return. Each
 * endpoint helper fills an ApiRequest with a Url and, for POSTs, a JSON body; the caller then runs
 * Calling as a coroutine, which sends the request, converts the body and reports through onSuccess
 * or onError. Signed-in calls pass a UserToken, whose IdToken is sent as a bearer token and
 * refreshed once when the server rejects it. Models from the V2 and V20 endpoints must go through
 * their Prepare methods before use, which sort dictionaries into ordered lists and link colors,
 * sizes, variants, models and categories to each other. Separate Uploading helpers PUT raw bytes
 * to upload URLs handed out by other endpoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using DevX4;

public static partial class QuamemexApi
{
    /// <summary>
    /// GETs the sdk/{version} path under ApiBase and parses the lowercased body with Boolean.Parse,
    /// so "True" and "FALSE" both parse; any other text cannot be parsed by Boolean.Parse.
    /// </summary>
    public static ApiRequest<bool> ValidatingVersion(string version)
        => new ApiRequestRaw { Url = $"{ApiBase}sdk/{version}" }
            .AsJson(r => Boolean.Parse(r.ToLower()), () => false);

    /// <summary>
    /// Signed-in user built from the sign-in response through the JsonProperty names; its IdToken
    /// is the bearer token for ApiRequest calls made with this user.
    /// </summary>
    public class UserToken
    {
        [JsonProperty("localId")]
        public string UserId;
        [JsonProperty("email")]
        public string Email;
        [JsonProperty("displayName")]
        public string DisplayName;
        [JsonProperty("idToken")]
        public string IdToken;
        [JsonProperty("refreshToken")]
        public string RefreshToken;

        /// <summary>
        /// Replaces both tokens with those of a refresh result; the user id, email and display name
        /// are kept.
        /// </summary>
        public void RefreshWith(UserRefresh refresh)
        {
            IdToken = refresh.IdToken;
            RefreshToken = refresh.RefreshToken;
        }

        /// <summary>
        /// Sent as a POST because PostData is set, with a JSON body asking for a refresh_token
        /// grant using the current RefreshToken; the reply maps to UserRefresh.
        /// </summary>
        public ApiRequest<UserRefresh> Refresh(string firebaseApiKey)
            => new ApiRequest<UserRefresh>
            {
                Url = $"https://securetoken.googleapis.com/v1/token?key={firebaseApiKey}",
                PostData = System.Text.Encoding.UTF8.GetBytes("{" +
                    $"\"grant_type\":\"refresh_token\"," +
                    $"\"refresh_token\":\"{RefreshToken}\"" +
                "}")
            };
    }

    /// <summary>
    /// One HTTP call described by Url and optional PostData: a null PostData means GET, otherwise
    /// POST with a JSON Content-Type. Subclasses change only Convert, which turns the body text
    /// into T. An instance can be run more than once, as the token retry does.
    /// </summary>
    public class ApiRequest<T>
    {
        public string Url;
        public byte[] PostData;
        /// <summary>
        /// Set by the user overload of Calling and left set afterwards, so every later Calling on
        /// this instance sends that user's current IdToken.
        /// </summary>
        private UserToken _user;

        /// <summary>
        /// Deserializes the body as JSON into T with Json.NET.
        /// </summary>
        protected virtual T Convert(string text) => JsonConvert.DeserializeObject<T>(text);

        /// <summary>
        /// Coroutine that sends the request and reports the outcome through onSuccess or onError;
        /// it does nothing until run with StartCoroutine or yielded from another coroutine.
        /// </summary>
        public IEnumerator Calling(Action<T> onSuccess, Action<string, string> onError)
        {
            // A given onError is wrapped so each failure is first logged with the URL and code;
            // when onError is null, request failures are not reported to the caller at all.
            if (onError is not null)
            {
                Action<string, string> originalOnError = onError;
                onError = (code, message) =>
                {
                    Debug.LogError(Url + $" > [{code}] " + message);
                    originalOnError(code, message);
                };
            }
            using UnityWebRequest request = new(Url, PostData is null ? "GET" : "POST");
            // The buffer handler keeps the whole body so its text can be read after the call, for
            // error responses as well as successes.
            request.downloadHandler = new DownloadHandlerBuffer();
            if (PostData is not null)
            {
                request.uploadHandler = new UploadHandlerRaw(PostData);
                request.SetRequestHeader("Content-Type", "application/json");
            }
            // Only set when a user came through the user overload; the header carries the IdToken
            // held at this moment, which a refresh replaces before the retry.
            if (_user is not null)
                request.SetRequestHeader("Authorization", "Bearer " + _user.IdToken);
            yield return request.SendWebRequest();
            while (!request.isDone)
                yield return null;
            // The body is read for every outcome: on failure it becomes the error message, and an
            // empty or whitespace body on success gives onSuccess(default), which is null for
            // reference types.
            string text = request.downloadHandler.text;
            // The error code is "UnityWebRequest.Result." plus the result name, such as
            // "UnityWebRequest.Result.ProtocolError" for an HTTP error status.
            if (request.result != UnityWebRequest.Result.Success)
                onError?.Invoke("UnityWebRequest.Result." + request.result, text);
            else if (String.IsNullOrWhiteSpace(text))
                onSuccess(default);
            else
                try
                {
                    // Convert and onSuccess both run inside the try, so an exception thrown by the
                    // caller's own success callback is also reported, as an "Exception" error.
                    onSuccess(Convert(text));
                }
                catch (Exception e)
                {
                    // Logged here even when onError is null; with a given onError the wrapper logs
                    // it a second time.
                    Debug.LogError(Url + $" > [Exception] " + e.Message);
                    onError?.Invoke("Exception", e.Message);
                }
        }

        /// <summary>
        /// Makes the call once with the user's token. If the failure looks like an expired token, it
        /// refreshes the user's tokens and retries once, with the new token, through the overload
        /// without the refresh, so a second token failure is passed straight to onError.
        /// </summary>
        protected IEnumerator Calling(Action<T> onSuccess, Action<string, string> onError, UserToken user)
        {
            // Stored on the instance so both the first call and the retry send a bearer token.
            _user = user;
            bool failed = false;
            string errorCode = null;
            string errorMessage = null;
            // The inner error handler only records the failure, so the retry decision is made
            // before the caller's onError is reached; successes go straight to the caller.
            yield return Calling(
                result =>
                {
                    onSuccess(result);
                },
                (code, message) =>
                {
                    failed = true;
                    errorCode = code;
                    errorMessage = message;
                }
            );
            if (!failed)
                yield break;
            // Counts as a token failure only when the code is one of these three and the
            // lowercased body contains both "token" and "invalid": a ProtocolError whose body
            // reads "Invalid token" qualifies, while one reading "Not found" goes straight to
            // onError.
            if ((errorCode == "400" || errorCode == "401"
                || errorCode == "UnityWebRequest.Result." + UnityWebRequest.Result.ProtocolError)
                && errorMessage.ToLower().Contains("token")
                && errorMessage.ToLower().Contains("invalid"))
            {
                Debug.Log("Refreshing user token...");
                UserRefresh refresh = null;
                // The refresh is itself an ApiRequest awaited here; its failure is logged and
                // passed to the caller's onError, and then no retry follows.
                yield return user.Refresh(FirebaseApiKey).Calling(
                    result => refresh = result,
                    (code, message) =>
                    {
                        Debug.Log(code + " > " + message);
                        onError?.Invoke(code, message);
                    }
                );
                // Null when the refresh failed or came back with an empty body; in both cases no
                // retry is made.
                if (refresh is not null)
                {
                    // Tokens are changed in place on the caller's UserToken, so the caller keeps
                    // the new ones for later calls.
                    user.RefreshWith(refresh);
                    // _user still points to the updated user, so the retry sends the new IdToken.
                    yield return Calling(onSuccess, onError);
                }
            }
            else
                onError?.Invoke(errorCode, errorMessage);
        }
    }

    /// <summary>
    /// Returns the body text unchanged, so ApiRequest&lt;string&gt; callers get the raw response
    /// instead of a JSON-decoded string; most endpoint helpers start from this type.
    /// </summary>
    public class ApiRequestRaw : ApiRequest<string> { protected override string Convert(string text) => text; }

    /// <summary>
    /// POSTs email and password, with returnSecureToken true, to the signInWithPassword path under
    /// FirebaseApiBase; the anonymous object's property names become the JSON keys as written, and
    /// the reply is read as a UserToken.
    /// </summary>
    public static ApiRequest<UserToken> SignIn(string firebaseApiKey, string email, string password)
        => new ApiRequestRaw
        {
            Url = $"{FirebaseApiBase}:signInWithPassword?key={firebaseApiKey}",
            PostData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                returnSecureToken = true,
                email,
                password,
            }))
        }.AsJson<UserToken>();

    /// <summary>
    /// Maps the snake_case names of the refresh reply, unlike the camelCase sign-in fields in
    /// UserToken.
    /// </summary>
    public class UserRefresh
    {
        [JsonProperty("id_token")]
        public string IdToken;
        [JsonProperty("refresh_token")]
        public string RefreshToken;
    }

    /// <summary>
    /// Takes the URL and content type handed out by the V2 upload-URL endpoints.
    /// </summary>
    public static IEnumerator Uploading(V2.UploadUrl uploadUrl, byte[] data, Action<bool, string, string> callback)
        => Uploading(uploadUrl.Url, data, uploadUrl.ContentType, callback);

    /// <summary>
    /// A null contentType sends no Content-Type header, as the header dictionary stays empty.
    /// </summary>
    public static IEnumerator Uploading(string signedUrl, byte[] data, string contentType, Action<bool, string, string> callback)
    {
        var headers = new Dictionary<string, string>();
        if (contentType is not null)
            headers.Add("Content-Type", contentType);
        // Builds the headers at once but returns the inner coroutine itself, so no request is made
        // until the caller runs it.
        return Uploading(signedUrl, data, headers, callback);
    }

    /// <summary>
    /// PUTs data to a signed URL with the given headers and reports (success, result name, body
    /// text) when the request ends; each header is logged with its value.
    /// </summary>
    public static IEnumerator Uploading(string signedUrl, byte[] data, Dictionary<string, string> headers, Action<bool, string, string> callback)
    {
        using UnityWebRequest request = new(signedUrl, "PUT");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.uploadHandler = new UploadHandlerRaw(data);
        foreach (string key in headers.Keys)
        {
            request.SetRequestHeader(key, headers[key]);
            Debug.Log($"header['{key}']='{headers[key]}'");
        }
        yield return request.SendWebRequest();
        while (!request.isDone)
            yield return null;
        // The flag is true only for UnityWebRequest.Result.Success; the code is the bare result
        // name, without the "UnityWebRequest.Result." prefix that ApiRequest adds.
        callback(request.result == UnityWebRequest.Result.Success, request.result.ToString(), request.downloadHandler.text);
    }

    /// <summary>
    /// Older endpoints that return raw text; both pass the api key through WithApiKey.
    /// </summary>
    public static class V1
    {
        /// <summary>
        /// The code is appended to the query as given: code "ABC" gives ApiBase +
        /// "framesjson?code25=ABC".
        /// </summary>
        public static ApiRequestRaw GetStore(string apiKey, string code)
            => new ApiRequestRaw { Url = ApiBase + "framesjson?code25=" + code }.WithApiKey(apiKey);

        /// <summary>
        /// Builds FileBase + code + ".framesinformation.json"; for code "ABC" the last part is
        /// "ABC.framesinformation.json".
        /// </summary>
        public static ApiRequestRaw GetData(string apiKey, string code)
            => new ApiRequestRaw { Url = FileBase + code + ".framesinformation.json" }.WithApiKey(apiKey);
    }

    public static partial class V2
    {
        /// <summary>
        /// Platform values appear in upload paths by their enum names, such as "Android".
        /// </summary>
        public enum Platform { Windows, Android, iOS }
        /// <summary>
        /// Filled by DictOf&lt;Platform&gt;.Populate in the static constructor, which runs before
        /// V2's first use.
        /// </summary>
        public static readonly Dictionary<Platform, string> PlatformDict = new();
        /// <summary>
        /// Maps the running platform to a Platform name; any RuntimePlatform not listed, such as
        /// macOS, is absent, so indexer lookups throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<RuntimePlatform, string> RuntimePlatformDict = new()
        {
            { RuntimePlatform.WindowsEditor, $"{Platform.Windows}" },
            { RuntimePlatform.WindowsPlayer, $"{Platform.Windows}" },
            { RuntimePlatform.Android, $"{Platform.Android}" },
            { RuntimePlatform.IPhonePlayer, $"{Platform.iOS}" },
        };

        /// <summary>
        /// Used in upload paths by name: "Image", "Glb" or "AssetBundle".
        /// </summary>
        public enum UploadType { Image, Glb, AssetBundle };

        /// <summary>
        /// Runs once, before any static member of V2 is first used.
        /// </summary>
        static V2() { DictOf<Platform>.Populate(PlatformDict); }

        /// <summary>
        /// Upload target from the upload-URL endpoints; ContentType becomes the Content-Type header
        /// in Uploading.
        /// </summary>
        public class UploadUrl
        {
            public string Url;
            public string ContentType;
        }

        public class KeyData
        {
            public string Description;
            public bool WriteAccess;
            public string[] Codes;
        }

        /// <summary>
        /// Payload of GetStoreAppData; all three dictionaries must be non-null, and Prepare must
        /// run before the ordered lists and links are read.
        /// </summary>
        public class AppData
        {
            public Dictionary<string, TagCategory> TagCategories;

            public Dictionary<string, Category> Categories;

            public Dictionary<string, Model> Models;

            /// <summary>
            /// Models are prepared first so their sorted lists and back-links exist; each category
            /// then collects models by CategoryId. A second call prefixes every tag id again,
            /// turning "shape.round" into "shape.shape.round".
            /// </summary>
            public void Prepare()
            {
                foreach (Model model in this.Models.Values)
                    model.Prepare(this.Categories);
                foreach (TagCategory tc in this.TagCategories.Values)
                    tc.Prepare();
                foreach (Category cat in this.Categories.Values)
                    cat.Prepare(this.Models);
            }
        }

        /// <summary>
        /// GETs v2/code25/{code}; the returned AppData still needs Prepare.
        /// </summary>
        public static ApiRequest<AppData> GetStoreAppData(string apiKey, string code)
            => new ApiRequestRaw { Url = $"{QuamemexApi.ApiBase}v2/code25/{code}" }.WithApiKey(apiKey)
                .AsJson<AppData>();

        /// <summary>
        /// Frame model of the V2 API. The three dictionaries come from JSON; the ordered lists,
        /// Category and each child's Model link are only filled by Prepare.
        /// </summary>
        public class Model
        {
            public string Id;
            public string Name;
            public string Subtitle;
            public string CategoryId;
            public string Url;
            public int AssetBundleVersion;
            public Dictionary<string, string> AssetBundleUrls;
            public int Order;
            public float Price;

            [JsonProperty("Colors")]
            public Dictionary<string, ModelColor> ColorDict;
            [JsonProperty("Sizes")]
            public Dictionary<string, ModelSize> SizeDict;
            [JsonProperty("Variants")]
            public Dictionary<string, ModelVariant> VariantDict;

            [JsonIgnore]
            public IReadOnlyList<ModelColor> Colors;
            [JsonIgnore]
            public IReadOnlyList<ModelSize> Sizes;
            [JsonIgnore]
            public IReadOnlyList<ModelVariant> Variants;
            /// <summary>
            /// True with two or more sizes, since Skip(1) leaves nothing for one size; it reads
            /// Sizes, so Prepare must have run.
            /// </summary>
            [JsonIgnore]
            public bool IsMultisize { get => this.Sizes.Skip(1).Any(); }

            [System.NonSerialized]
            [JsonIgnore]
            public Category Category;

            /// <summary>
            /// Sorts colors, sizes and variants by Order (ties keep dictionary order, as OrderBy is
            /// stable) and links each back to this model. Every variant's ColorId and SizeId, and
            /// CategoryId when categories is given, must be non-null because TryGetValue throws on
            /// a null key; an id with no match leaves the link null.
            /// </summary>
            public void Prepare(Dictionary<string, Category> categories = null)
            {
                this.Colors = this.ColorDict.Values.OrderBy(x => x.Order).ToArray();
                this.Sizes = this.SizeDict.Values.OrderBy(x => x.Order).ToArray();
                this.Variants = this.VariantDict.Values.OrderBy(x => x.Order).ToArray();
                foreach (ModelColor color in this.Colors)
                    color.Model = this;
                foreach (ModelSize size in this.Sizes)
                    size.Model = this;
                foreach (ModelVariant variant in this.Variants)
                {
                    variant.Model = this;
                    variant.Color = this.ColorDict.TryGetValue(variant.ColorId, out ModelColor color) ? color : null;
                    variant.Size = this.SizeDict.TryGetValue(variant.SizeId, out ModelSize size) ? size : null;
                }
                if (categories is not null)
                    this.Category = categories.TryGetValue(this.CategoryId, out Category category) ? category : null;
            }

            /// <summary>
            /// Looks up the entry for the platform name, such as "Android" on Android, and falls
            /// back to Url when there is no dictionary or no entry; the V20 table is used here, and
            /// on a platform it lacks the indexer throws.
            /// </summary>
            public string GetAssetBundleUrl()
            {
                string platform = V20.RuntimePlatformDict[Application.platform];
                return this.AssetBundleUrls is not null && this.AssetBundleUrls.ContainsKey(platform) ?
                    this.AssetBundleUrls[platform] :
                    this.Url;
            }
        }

        /// <summary>
        /// Color of a V2 model; Sizes lists the model's variants with this color, in variant order.
        /// </summary>
        public class ModelColor
        {
            public string Id;
            public string Name;
            public Color Color;
            public int Order;

            [System.NonSerialized]
            [JsonIgnore]
            public Model Model;

            [JsonIgnore]
            public IEnumerable<ModelVariant> Sizes { get => this.Model.Variants.Where(x => x.ColorId == this.Id); }

            /// <summary>
            /// Picks this color's variant in the given size. A null size, no variants of this
            /// color, or none in that size all fall back to the model's first variant by Order,
            /// which may have another color: asking red for size L when only S and M exist returns
            /// Variants[0]. Two variants of this color with the same size make SingleOrDefault
            /// throw.
            /// </summary>
            public ModelVariant WithSizeOrDefault(ModelSize size)
            {
                List<ModelVariant> variants = this.Sizes.ToList();
                if (size is null || variants.IsEmpty())
                    return this.Model.Variants[0];
                ModelVariant foundVariant = variants.SingleOrDefault(v => v.SizeId == size.Id);
                if (foundVariant is null)
                    return this.Model.Variants[0];
                return foundVariant;
            }
        }

        /// <summary>
        /// Size of a V2 model, carrying its own lens measurements and fitting offset.
        /// </summary>
        public class ModelSize
        {
            public string Id;
            public string ShortName;
            public GlassesMeasurements Measurements;
            public GlassesOffset Offset;
            public int Order;

            [System.NonSerialized]
            [JsonIgnore]
            public Model Model;

            [JsonIgnore]
            public IEnumerable<ModelVariant> Colors { get => this.Model.Variants.Where(v => v.SizeId == this.Id); }

            /// <summary>
            /// Mirror of ModelColor.WithSizeOrDefault: this size's variant in the given color, else
            /// the model's first variant; two variants of one color in this size make
            /// SingleOrDefault throw.
            /// </summary>
            public ModelVariant WithColorOrDefault(ModelColor color)
            {
                List<ModelVariant> variants = this.Colors.ToList();
                if (color is null || variants.IsEmpty())
                    return this.Model.Variants[0];
                ModelVariant foundVariant = variants.SingleOrDefault(v => v.ColorId == color.Id);
                if (foundVariant is null)
                    return this.Model.Variants[0];
                return foundVariant;
            }
        }

        /// <summary>
        /// One color and size combination of a V2 model; its price and action URL are the model's.
        /// </summary>
        public class ModelVariant : IProduct
        {
            public string Id;
            public string ColorId;
            public string SizeId;
            public string ImageUrl;
            public int ImageVersion;
            public string GlbUrl;
            /// <summary>
            /// Tag category id to a map of tag ids; only the keys are read by GetAnalyticsID, so a
            /// tag with value false is still yielded.
            /// </summary>
            public Dictionary<string, Dictionary<string, bool>> TagIds;
            public int Order;

            [System.NonSerialized]
            [JsonIgnore]
            public Model Model;
            [System.NonSerialized]
            [JsonIgnore]
            public ModelColor Color;
            [System.NonSerialized]
            [JsonIgnore]
            public ModelSize Size;

            /// <summary>
            /// For {"shape": {"round": true, "oval": false}} this yields ("shape", "round") and
            /// ("shape", "oval"); a null TagIds yields nothing.
            /// </summary>
            public IEnumerable<(string typeId, string tagId)> GetAnalyticsID()
            {
                if (this.TagIds is null)
                    yield break;
                foreach (string typeId in this.TagIds.Keys)
                    foreach (string tagId in this.TagIds[typeId].Keys)
                        yield return (typeId, tagId);
            }

            /// <summary>
            /// Replaces each character outside A-Z, a-z, 0-9 and _ with _, trims leading and
            /// trailing _, then uppercases: ".std-Black." becomes "_std_Black_", then "std_Black",
            /// then "STD_BLACK".
            /// </summary>
            public string GetAnalyticsName()
                => System.Text.RegularExpressions.Regex.Replace(this.Id, "[^A-Za-z0-9_]", "_")
                    .Trim('_').ToUpper();

            public float GetPrice() => this.Model.Price;

            public string GetActionUrl() => this.Model.Url;
        }

        /// <summary>
        /// Tags of one category; Tags is sorted by Order on each read.
        /// </summary>
        public class TagCategory
        {
            public string Id;
            public string Name;
            public int Order;
            [JsonProperty("Tags")]
            public Dictionary<string, Tag> TagDict;

            [JsonIgnore]
            public IEnumerable<Tag> Tags { get => this.TagDict.Values.OrderBy(x => x.Order); }

            /// <summary>
            /// Turns each tag id into "{category}.{tag}", so "round" in "shape" becomes
            /// "shape.round"; a second call adds the prefix again.
            /// </summary>
            public void Prepare()
            {
                foreach (Tag tag in this.TagDict.Values)
                    tag.Id = $"{this.Id}.{tag.Id}";
            }
        }

        public class Tag
        {
            public string Id;
            public int Order;
            public string Name;
        }

        /// <summary>
        /// Category whose Models list is gathered by Prepare.
        /// </summary>
        public class Category
        {
            public string Id;
            public string Name;
            public int Order;

            [System.NonSerialized]
            [JsonIgnore]
            public IReadOnlyList<Model> Models;

            /// <summary>
            /// A blank Id leaves Models null; otherwise models whose CategoryId equals Id exactly
            /// are taken in Order.
            /// </summary>
            public void Prepare(Dictionary<string, Model> models)
            {
                if (!string.IsNullOrWhiteSpace(this.Id))
                    this.Models = models.Where(x => x.Value.CategoryId == this.Id)
                        .Select(x => x.Value).OrderBy(x => x.Order).ToArray();
            }
        }

        /// <summary>
        /// GETs every base model keyed by id; each model still needs Prepare before its lists are
        /// read.
        /// </summary>
        public static ApiRequest<Dictionary<string, Model>> GetBaseModels(string apiKey)
            => new ApiRequestRaw { Url = $"{QuamemexApi.ApiBase}base" }.WithApiKey(apiKey)
                .AsJson<Dictionary<string, Model>>();

        /// <summary>
        /// GETs one base model from v2/base/{modelId}; Prepare is needed before its lists are read.
        /// </summary>
        public static ApiRequest<Model> GetBaseModel(string apiKey, string modelId)
            => new ApiRequestRaw { Url = $"{QuamemexApi.ApiBase}v2/base/{modelId}" }.WithApiKey(apiKey)
                .AsJson<Model>();

        /// <summary>
        /// Fetches an api key's data from a noauth path, with the key in the URL and no WithApiKey
        /// call.
        /// </summary>
        public static ApiRequest<KeyData> GetKeyData(string apiKey)
            => new ApiRequestRaw
            {
                Url = $"{QuamemexApi.ApiBase}noauth/key/{apiKey}"
            }.AsJson<KeyData>();

        /// <summary>
        /// POSTs the given map serialized as JSON to the model path; the reply is returned as raw
        /// text.
        /// </summary>
        public static ApiRequest<string> UpdateSizeInfo(string apiKey, Dictionary<string, object> models)
            => new ApiRequestRaw
            {
                Url = QuamemexApi.ApiBase + "model",
                PostData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(models))
            }.WithApiKey(apiKey);

        /// <summary>
        /// Gets an upload target for one platform's asset bundle: for model "m1" on Android the
        /// path is v2/upload/m1/AssetBundle/Android; the UploadUrl then feeds the Uploading
        /// overload that takes it.
        /// </summary>
        public static ApiRequest<UploadUrl> GetAssetBundleUploadUrl(string apiKey, string modelId, Platform platform)
            => new ApiRequestRaw
            {
                Url = QuamemexApi.ApiBase + $"v2/upload/{modelId}/{UploadType.AssetBundle}/{platform}"
            }.WithApiKey(apiKey)
            .AsJson<UploadUrl>();

        /// <summary>
        /// Like the asset bundle target but keyed by variant, such as v2/upload/m1/Glb/v1.
        /// </summary>
        public static ApiRequest<UploadUrl> GetGlbUploadUrl(string apiKey, string modelId, string variantId)
            => new ApiRequestRaw
            {
                Url =
                    QuamemexApi.ApiBase +
                    $"v2/upload/{modelId}/{UploadType.Glb}/{variantId}"
            }.WithApiKey(apiKey)
            .AsJson<UploadUrl>();

        /// <summary>
        /// Sent as a GET to v2/model/{modelId}, since no PostData is set; the reply comes back as
        /// raw text.
        /// </summary>
        public static ApiRequest<string> BumpAssetBundleVersion(string apiKey, string modelId)
            => new ApiRequestRaw
            {
                Url =
                    QuamemexApi.ApiBase +
                    $"v2/model/{modelId}"
            }.WithApiKey(apiKey);
    }

    /// <summary>
    /// V20 endpoints and models: responses come in an ApiResponse envelope that V20ApiRequest
    /// unwraps, and StoreContent.Prepare prepares each model with its variants. Its
    /// RuntimePlatformDict gives the platform names used, lowercased, in asset bundle file keys
    /// and, as is, in form submissions; unlisted platforms give null through GetValueOrDefault and
    /// throw through the indexer.
    /// </summary>
    public static class V20
    {
        // platform registries
        public static readonly Dictionary<RuntimePlatform, string> RuntimePlatformDict = new()
        {
            { RuntimePlatform.WindowsEditor, "Windows" },
            { RuntimePlatform.WindowsPlayer, "Windows" },
            { RuntimePlatform.Android, "Android" },
            { RuntimePlatform.IPhonePlayer, "iOS" },
        };

        // models
        public class ApiResponse<T>
        {
            /// <summary>
            /// When Success is false, Message holds the reason and Data is not passed on.
            /// </summary>
            public bool Success;
            public string Message;
            public T Data;
        }

        /// <summary>
        /// Unwraps the { Success, Message, Data } envelope. Success=false is reported as
        /// onError(null, Message) even when the HTTP call itself succeeded. Passing a user sends its
        /// token and turns on the token-refresh retry.
        /// </summary>
        public class V20ApiRequest<T> : ApiRequest<V20.ApiResponse<T>>
        {
            /// <summary>
            /// Both branches unwrap the envelope the same way and differ only in which base
            /// overload runs; on Success false onError is called without a null check, so it must
            /// be given.
            /// </summary>
            public IEnumerator Calling(Action<T> onSuccess, Action<string, string> onError, UserToken user = null)
                => user is null ? Calling(
                    response => { if (response.Success) onSuccess(response.Data); else onError(null, response.Message); },
                    onError
                ) : Calling(
                    response => { if (response.Success) onSuccess(response.Data); else onError(null, response.Message); },
                    onError, user
                );
        }

        /// <summary>
        /// Asset attached to a V20 variant; FileUrls must be non-null for ModelVariant.Prepare,
        /// which looks up keys such as "thumbnail_image", "preview_image" and
        /// "asset_bundle_android".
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
        /// Upload target returned by UploadAssetFile: the URL to PUT to and the headers to send
        /// with it.
        /// </summary>
        public class AssetFileUploadData
        {
            public string Url;
            public Dictionary<string, string> Headers;

            /// <summary>
            /// Loads the file and PUTs its bytes to Url. Paths containing "/storage/" or "/mmd/"
            /// are read from disk; any other path is fetched with UnityWebRequest.Get first, and a
            /// failed fetch is reported through callback without any upload.
            /// </summary>
            public IEnumerator Uploading(string filePath, Action<bool, string, string> callback)
            {
                System.IO.Stream stream;
                // The first marker found starts the upload and ends the coroutine, so a path
                // containing both is read only once.
                foreach(string accessUrl in new string[] { "/storage/", "/mmd/" })
                {
                    if (filePath.Contains(accessUrl))
                    {
                        stream = System.IO.File.OpenRead(filePath);
                        yield return this.Uploading(filePath, stream, callback);
                        // Closed only after the upload ends; its bytes are read when the inner
                        // coroutine starts.
                        stream.Close();
                        yield break;
                    }
                }
                using UnityWebRequest request = UnityWebRequest.Get(filePath);
                yield return request.SendWebRequest();
                while (!request.isDone)
                    yield return null;
                if (request.result != UnityWebRequest.Result.Success)
                {
                    callback(false, request.result.ToString(), request.downloadHandler.text);
                    yield break;
                }
                // Wraps the downloaded bytes in a stream so both sources share the same upload
                // step.
                stream = new System.IO.MemoryStream(request.downloadHandler.data);
                yield return this.Uploading(filePath, stream, callback);
                stream.Close();
            }

            /// <summary>
            /// Reads the whole stream into memory, then PUTs it with each header in Headers, which
            /// must be non-null; callback gets (success, result name, body text).
            /// </summary>
            protected IEnumerator Uploading(string filePath, System.IO.Stream stream, Action<bool, string, string> callback)
            {
                using UnityWebRequest request = new(Url, "PUT");
                request.downloadHandler = new DownloadHandlerBuffer();
                request.uploadHandler = new UploadHandlerRaw(this.ReadFully(stream));
                foreach (string key in this.Headers.Keys)
                {
                    request.SetRequestHeader(key, this.Headers[key]);
                    Debug.Log($"header['{key}']='{this.Headers[key]}'");
                }
                yield return request.SendWebRequest();
                while (!request.isDone)
                    yield return null;
                callback(request.result == UnityWebRequest.Result.Success, request.result.ToString(), request.downloadHandler.text);
            }

            /// <summary>
            /// Copies the stream into memory in 128 KiB chunks until Read returns 0: a 300 KiB file
            /// takes reads of 128, 128 and 44 KiB, then a final read of 0.
            /// </summary>
            protected byte[] ReadFully(System.IO.Stream stream)
            {
                byte[] buffer = new byte[128 * 1024];
                using var ms = new System.IO.MemoryStream();
                for (; ; )
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }

        /// <summary>
        /// Store settings from GetStoreByCode; the Colors and Sprites JSON keys are numeric strings
        /// that Prepare turns into int-keyed maps.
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
            [JsonProperty("Colors")]
            public Dictionary<string, StoreColor> ColorDict;
            [JsonProperty("Sprites")]
            public Dictionary<string, StoreSprite> SpriteDict;
            [JsonIgnore]
            [System.NonSerialized]
            public Dictionary<int, StoreColor> Colors;
            [JsonIgnore]
            [System.NonSerialized]
            public Dictionary<int, StoreSprite> Sprites;

            /// <summary>
            /// Null dictionaries become empty, and Colors and Sprites are rebuilt on each call.
            /// Each key must parse as an int or Int32.Parse throws; keys parsing to the same
            /// number, such as "1" and "01", keep only the first enumerated.
            /// </summary>
            public void Prepare()
            {
                this.ColorDict ??= new();
                this.Colors = new();
                foreach (string key in this.ColorDict.Keys)
                {
                    int id = Int32.Parse(key);
                    if (!this.Colors.ContainsKey(id))
                        this.Colors.Add(id, this.ColorDict[key]);
                }
                this.SpriteDict ??= new();
                this.Sprites = new();
                foreach (string key in this.SpriteDict.Keys)
                {
                    int id = Int32.Parse(key);
                    if (!this.Sprites.ContainsKey(id))
                        this.Sprites.Add(id, this.SpriteDict[key]);
                }
            }
        }

        public class StoreColor
        {
            public string Id;
            /// <summary>
            /// Nullable, so an entry without a color in the JSON reads as null.
            /// </summary>
            public Color? Color;
        }

        public class StoreSprite
        {
            public string Id;
            public string Url;
        }

        /// <summary>
        /// Texts and fields of a store form; Prepare builds the ordered Fields list, while Prompt
        /// and Success are not set by Prepare.
        /// </summary>
        public class StoreForm
        {
            public string FormTitle;
            public string FormText;
            public string FormButtonLabel;
            public string SuccessTitle;
            public string SuccessText;
            public string SuccessBottomText;
            [JsonProperty("Fields")]
            public Dictionary<string, StoreFormField> FieldDict;
            [JsonIgnore]
            [System.NonSerialized]
            public IReadOnlyList<StoreFormField> Fields;
            [JsonIgnore]
            [System.NonSerialized]
            public InfoPanelData Prompt;
            [JsonIgnore]
            [System.NonSerialized]
            public InfoPanelData Success;

            /// <summary>
            /// A null FieldDict becomes empty; fields with a blank Label are dropped and the rest
            /// sorted by Order.
            /// </summary>
            public void Prepare()
            {
                if (this.FieldDict is null)
                    this.FieldDict = new();
                this.Fields = this.FieldDict.Values.Where(x => !string.IsNullOrWhiteSpace(x.Label))
                    .OrderBy(x => x.Order).ToArray();
            }
        }

        public class StoreFormField
        {
            public string Id;
            public string Label;
            public int Order;

            /// <summary>
            /// A label ending in "?" marks the field optional: "Phone?" is optional, "Email" is
            /// required; a null Label throws here.
            /// </summary>
            [JsonIgnore]
            public bool Required { get => !this.Label.EndsWith("?"); }
            /// <summary>
            /// The first word found in the lowercased label wins, checked in the order name, email,
            /// phone: "Your name" is Name, "Email or phone" is Email, anything else String.
            /// </summary>
            [JsonIgnore]
            public ContentType Type
                => this.Label.ToLower().Contains("name") ? ContentType.Name :
                    this.Label.ToLower().Contains("email") ? ContentType.Email :
                    this.Label.ToLower().Contains("phone") ? ContentType.Phone :
                    ContentType.String;

            public enum ContentType { String, Integer, Name, Email, Phone }
        }

        /// <summary>
        /// Categories and models of a store; models arrive under the JSON key Frames.
        /// </summary>
        public class StoreContent
        {
            public Dictionary<string, Category> Categories;
            [JsonProperty("Frames")]
            public Dictionary<string, Model> Models;

            /// <summary>
            /// Models must be non-null; each model is prepared with the category map, which also
            /// prepares every one of its variants.
            /// </summary>
            public void Prepare()
            {
                foreach (Model frame in this.Models.Values)
                    frame.Prepare(this.Categories);
            }
        }

        /// <summary>
        /// Same rules as the V2 TagCategory: Prepare prefixes tag ids with the category id and adds
        /// the prefix again on each call.
        /// </summary>
        public class TagCategory
        {
            public string Id;
            public string Name;
            public int Order;
            [JsonProperty("Tags")]
            public Dictionary<string, Tag> TagDict;

            [JsonIgnore]
            public IEnumerable<Tag> Tags { get => this.TagDict.Values.OrderBy(x => x.Order); }

            public void Prepare()
            {
                foreach (Tag tag in this.TagDict.Values)
                    tag.Id = $"{this.Id}.{tag.Id}";
            }
        }

        public class Tag
        {
            public string Id;
            public int Order;
            public string Name;
        }

        /// <summary>
        /// Same as the V2 Category: a blank Id leaves Models null.
        /// </summary>
        public class Category
        {
            public string Id;
            public string Name;
            public int Order;

            [System.NonSerialized]
            [JsonIgnore]
            public IReadOnlyList<Model> Models;

            public void Prepare(Dictionary<string, Model> models)
            {
                if (!string.IsNullOrWhiteSpace(this.Id))
                    this.Models = models.Where(x => x.Value.CategoryId == this.Id)
                        .Select(x => x.Value).OrderBy(x => x.Order).ToArray();
            }
        }

        /// <summary>
        /// V20 frame model; unlike V2, a variant can override price and action URL, and its image
        /// and asset bundle come from its Asset.
        /// </summary>
        public class Model
        {
            public string Id;
            public string Name;
            public string ActionUrl;
            public float Price;
            public string CategoryId;
            public int Order;

            [JsonProperty("Colors")]
            public Dictionary<string, ModelColor> ColorDict;
            [JsonProperty("Sizes")]
            public Dictionary<string, ModelSize> SizeDict;
            [JsonProperty("Variants")]
            public Dictionary<string, ModelVariant> VariantDict;

            [JsonIgnore]
            public IReadOnlyList<ModelColor> Colors;
            [JsonIgnore]
            public IReadOnlyList<ModelSize> Sizes;
            [JsonIgnore]
            public IReadOnlyList<ModelVariant> Variants;
            [JsonIgnore]
            public bool IsMultisize { get => this.Sizes.Skip(1).Any(); }

            [System.NonSerialized]
            [JsonIgnore]
            public Category Category;

            /// <summary>
            /// Same sorting and linking as the V2 model, plus each variant's own Prepare.
            /// </summary>
            public void Prepare(Dictionary<string, Category> categories = null)
            {
                this.Colors = this.ColorDict.Values.OrderBy(x => x.Order).ToArray();
                this.Sizes = this.SizeDict.Values.OrderBy(x => x.Order).ToArray();
                this.Variants = this.VariantDict.Values.OrderBy(x => x.Order).ToArray();
                foreach (ModelColor color in this.Colors)
                    color.Model = this;
                foreach (ModelSize size in this.Sizes)
                    size.Model = this;
                foreach (ModelVariant variant in this.Variants)
                {
                    // Model is set first because variant.Prepare reads Model.Name.
                    variant.Model = this;
                    variant.Prepare();
                    variant.Color = this.ColorDict.TryGetValue(variant.ColorId, out ModelColor color) ? color : null;
                    variant.Size = this.SizeDict.TryGetValue(variant.SizeId, out ModelSize size) ? size : null;
                }
                if (categories is not null)
                    this.Category = categories.TryGetValue(this.CategoryId, out Category category) ? category : null;
            }
        }

        /// <summary>
        /// Field defaults stay for any value missing from the JSON, as Json.NET leaves fields it
        /// does not find as initialized.
        /// </summary>
        public class ModelColor
        {
            public string Id = "BLACK";
            public string Name = "Black";
            public Color Color = Color.black;
            public int Order = 0;

            [System.NonSerialized]
            [JsonIgnore]
            public Model Model;

            [JsonIgnore]
            public IEnumerable<ModelVariant> Sizes { get => this.Model.Variants.Where(x => x.ColorId == this.Id); }

            /// <summary>
            /// Same selection as the V2 version, falling back to the model's first variant by
            /// Order.
            /// </summary>
            public ModelVariant WithSizeOrDefault(ModelSize size)
            {
                List<ModelVariant> variants = this.Sizes.ToList();
                if (size is null || variants.IsEmpty())
                    return this.Model.Variants[0];
                ModelVariant foundVariant = variants.SingleOrDefault(v => v.SizeId == size.Id);
                if (foundVariant is null)
                    return this.Model.Variants[0];
                return foundVariant;
            }
        }

        /// <summary>
        /// Defaults match ModelVariant.SizeId, so a size and a variant with no ids in the JSON both
        /// use "STANDARD".
        /// </summary>
        public class ModelSize
        {
            public string Id = "STANDARD";
            public string SimpleName = "";
            public string FullName = "";
            public int Order = 0;

            [System.NonSerialized]
            [JsonIgnore]
            public Model Model;

            [JsonIgnore]
            public IEnumerable<ModelVariant> Colors { get => this.Model.Variants.Where(v => v.SizeId == this.Id); }

            /// <summary>
            /// Same selection as the V2 ModelSize, with the model's first variant as fallback.
            /// </summary>
            public ModelVariant WithColorOrDefault(ModelColor color)
            {
                List<ModelVariant> variants = this.Colors.ToList();
                if (color is null || variants.IsEmpty())
                    return this.Model.Variants[0];
                ModelVariant foundVariant = variants.SingleOrDefault(v => v.ColorId == color.Id);
                if (foundVariant is null)
                    return this.Model.Variants[0];
                return foundVariant;
            }
        }

        /// <summary>
        /// V20 variant; ImageUrl, AssetBundleUrl and both versions are derived by Prepare, not read
        /// from JSON.
        /// </summary>
        public class ModelVariant : IProduct
        {
            public string Id = "STANDARD.BLACK";
            public string ColorId = "BLACK";
            public string SizeId = "STANDARD";
            public string ActionUrl;
            /// <summary>
            /// When null, the model's Price is used; GetPrice widens this int to float.
            /// </summary>
            public int? Price;
            public int Order = 0;
            public Asset Asset;

            [System.NonSerialized]
            [JsonIgnore]
            public Model Model;
            [System.NonSerialized]
            [JsonIgnore]
            public ModelColor Color;
            [System.NonSerialized]
            [JsonIgnore]
            public ModelSize Size;
            /// <summary>
            /// Not read from JSON; stays null until assigned, and GetAnalyticsID yields nothing
            /// meanwhile.
            /// </summary>
            [System.NonSerialized]
            [JsonIgnore]
            public Dictionary<string /* tag category ID */, HashSet<string> /* Tag ID */> TagIds;

            [JsonIgnore]
            public string ImageUrl;
            [JsonIgnore]
            public long ImageVersion;
            [JsonIgnore]
            public string AssetBundleUrl;
            [JsonIgnore]
            public long AssetBundleVersion;

            /// <summary>
            /// Yields (tag category id, tag id) for each tag in each set; a null map yields
            /// nothing.
            /// </summary>
            public IEnumerable<(string typeId, string tagId)> GetAnalyticsID()
            {
                if (this.TagIds is null)
                    yield break;
                foreach (string typeId in this.TagIds.Keys)
                    foreach (string tagId in this.TagIds[typeId])
                        yield return (typeId, tagId);
            }

            /// <summary>
            /// Same sanitizing as V2: "a.b c" becomes "A_B_C".
            /// </summary>
            public string GetAnalyticsName()
                => System.Text.RegularExpressions.Regex.Replace(this.Id, "[^A-Za-z0-9_]", "_")
                    .Trim('_').ToUpper();

            /// <summary>
            /// The variant price wins when present: Price 120 with a model Price of 99.5 gives 120,
            /// and null gives 99.5.
            /// </summary>
            public float GetPrice() => this.Price ?? this.Model.Price;

            /// <summary>
            /// Only a null ActionUrl falls back to the model's.
            /// </summary>
            public string GetActionUrl() => this.ActionUrl ?? this.Model.ActionUrl;

            /// <summary>
            /// Must run after Model is set. Without an Asset, every URL comes from the model name
            /// and both versions are 0. Otherwise the thumbnail is preferred over the preview, the
            /// asset bundle is the running platform's, and any missing file falls back to the
            /// name-based default.
            /// </summary>
            public void Prepare()
            {
                // Model names are compared lowercased, so "England" and "ENGLAND" get the same
                // fixed URLs as "england"; every other name gets the default image and no asset
                // bundle.
                if (this.Asset is null)
                {
                    this.ImageUrl = this.Model.Name.ToLower() switch
                    {
                        "england" => "https://cdn.assets.example/file/10026.women-bridge.v9annna.glb1678750200-png",
                        _ => "https://cdn.assets.example/file/2595.default.png",
                    };
                    this.ImageVersion = 0;
                    this.AssetBundleUrl = this.Model.Name.ToLower() switch
                    {
                        "england" => "https://cdn.assets.example/file/10026.women-bridge.glb1678750200",
                        _ => null,
                    }; this.AssetBundleVersion = 0;
                    return;
                }
                // Asset.FileUrls must be non-null here.
                if (this.Asset.FileUrls.TryGetValue("thumbnail_image", out string thumbnailImageUrl))
                    this.ImageUrl = thumbnailImageUrl;
                else if (this.Asset.FileUrls.TryGetValue("preview_image", out string previewImageUrl))
                    this.ImageUrl = previewImageUrl;
                else
                    this.ImageUrl = this.Model.Name.ToLower() switch
                    {
                        "england" => "https://cdn.assets.example/file/10026.women-bridge.v9annna.glb1678750200-png",
                        _ => "https://cdn.assets.example/file/2595.default.png",
                    };
                // Both versions use the asset name's hash code, widened from int to long.
                this.ImageVersion = this.Asset.Name.GetHashCode();
                // The key is "asset_bundle_" plus the lowercased platform name, such as
                // "asset_bundle_android"; on an unlisted platform it becomes just "asset_bundle_".
                // A miss sets AssetBundleUrl to null through out, and then the name-based default
                // replaces it.
                if (!this.Asset.FileUrls.TryGetValue("asset_bundle_" + RuntimePlatformDict.GetValueOrDefault(Application.platform)?.ToLower(), out this.AssetBundleUrl))
                    this.AssetBundleUrl = this.Model.Name.ToLower() switch
                    {
                        "england" => "https://cdn.assets.example/file/10026.women-bridge.glb1678750200",
                        _ => null,
                    };
                this.AssetBundleVersion = this.Asset.Name.GetHashCode();
            }
        }

        /// <summary>
        /// GETs v20/contents/{storeId}; the unwrapped StoreContent needs Prepare before use.
        /// </summary>
        public static V20ApiRequest<StoreContent> GetStoreContent(string apiKey, string storeId)
            => new V20ApiRequest<StoreContent>
            {
                Url = $"{QuamemexApi.ApiBase}v20/contents/{storeId}"
            }.WithApiKey(apiKey);

        /// <summary>
        /// Looks a store up by its code; Prepare on the result builds its int-keyed color and
        /// sprite maps.
        /// </summary>
        public static V20ApiRequest<Store> GetStoreByCode(string apiKey, string code)
            => new V20ApiRequest<Store>
            {
                Url = $"{QuamemexApi.ApiBase}v20/code25/{code}"
            }.WithApiKey(apiKey);

        /// <summary>
        /// POSTs the form values, platform name, measurements, frame and variant ids and encoded
        /// image as one JSON object; for a platform missing from RuntimePlatformDict the indexer
        /// throws while the request is being built, before anything is sent.
        /// </summary>
        public static V20ApiRequest<object> SubmitMeasurementsForm(
                string apiKey, string storeId, Dictionary<string, string> fieldValues,
                RuntimePlatform platform, Dictionary<string, float> measurements,
                string frameId, string variantId, string encodedImage)
            => new V20ApiRequest<object>
            {
                Url = $"{QuamemexApi.ApiBase}v20/formresponse/measurements",
                PostData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
                {
                    storeId,
                    fieldValues,
                    platform = V20.RuntimePlatformDict[platform],
                    measurements,
                    frameId,
                    variantId,
                    encodedImage,
                }))
            }.WithApiKey(apiKey);

        /// <summary>
        /// Same shape as the measurements form, with favorites in place of measurements and no
        /// image.
        /// </summary>
        public static V20ApiRequest<object> SubmitFavoritesForm(
                string apiKey, string storeId, Dictionary<string, string> fieldValues,
                RuntimePlatform platform, Dictionary<string, Dictionary<string, bool>> favorites)
            => new V20ApiRequest<object>
            {
                Url = $"{QuamemexApi.ApiBase}v20/formresponse/favorites",
                PostData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
                {
                    storeId,
                    fieldValues,
                    platform = V20.RuntimePlatformDict[platform],
                    favorites,
                }))
            }.WithApiKey(apiKey);

        /// <summary>
        /// GETs v20/asset/{assetId} and returns the Asset from the envelope.
        /// </summary>
        public static V20ApiRequest<Asset> RecacheAsset(string apiKey, string assetId)
            => new V20ApiRequest<Asset>
            {
                Url = QuamemexApi.ApiBase + $"v20/asset/{assetId}"
            }.WithApiKey(apiKey);

        /// <summary>
        /// Gets the upload target for one file of an asset, such as
        /// v20/asset/{assetId}/file/thumbnail.png; running AssetFileUploadData.Uploading on the
        /// result sends the file.
        /// </summary>
        public static V20ApiRequest<AssetFileUploadData> UploadAssetFile(string apiKey, string assetId, string fileName)
            => new V20ApiRequest<AssetFileUploadData>
            {
                Url = $"{QuamemexApi.ApiBase}v20/asset/{assetId}/file/{fileName}"
            }.WithApiKey(apiKey);
    }
}
