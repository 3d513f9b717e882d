/*
 * Drives QuamemexApi's request builders end to end through the fixture this class derives from,
 * and checks both decoded results and failures. Each request exposes Calling, which takes success
 * and error callbacks; V20 requests also take a user token. The Get and Fail helpers hand Calling
 * to Call, which yields a tuple of value, error text and response body. Get then unwraps the value
 * through Ok, and Fail keeps the error and body. Several tests chain calls, so a write made early
 * in a test, such as an upload or a version bump, is read back later in that same test through a
 * fresh read request.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static QuamemexApi;

[Collection("Host")]
public class ApiQuamemexTests : ApiServerFixture
{
    static T Get<T>(ApiRequest<T> request) => Ok(Call<T>(request.Calling));
    /// <summary>
    /// The optional user defaults to null and is passed straight through to Calling, so the request
    /// can act for a signed-in user.
    /// </summary>
    static T Get<T>(V20.V20ApiRequest<T> request, UserToken user = null) => Ok(Call<T>((ok, error) => request.Calling(ok, error, user)));
    static (string, string) Fail<T>(ApiRequest<T> request) => Fail(Call<T>(request.Calling));
    static (string, string) Fail<T>(V20.V20ApiRequest<T> request, UserToken user = null) => Fail(Call<T>((ok, error) => request.Calling(ok, error, user)));
    /// <summary>
    /// Drops the value and keeps what the failure assertions compare: the error text and the raw
    /// response body.
    /// </summary>
    static (string, string) Fail<T>((T, string Error, string Body) result) => (result.Error, result.Body);
    /// <summary>
    /// The error text a request yields when the server answers with an HTTP error status, as every
    /// refusal below shows.
    /// </summary>
    const string Refused = "UnityWebRequest.Result.ProtocolError";

    [Fact]
    public void ValidatingVersionParsesTheLowerCasedAnswerAndFallsBackToFalse()
    {
        // 2.0 is answered true and 1.0 false, so both outcomes of decoding the answer are covered.
        Assert.True(Get(ValidatingVersion("2.0")));
        Assert.False(Get(ValidatingVersion("1.0")));
    }

    [Fact]
    public void SignInAndRefreshReplaceBothTokens()
    {
        UserToken user = Get(SignIn(SignInKey, Email, Password));
        Assert.Equal(("u-editor", Email), (user.UserId, user.Email));
        var (idToken, refreshToken) = (user.IdToken, user.RefreshToken);
        // Refresh fetches a new token pair and RefreshWith copies it into the same UserToken, so
        // both captured values must differ afterwards.
        user.RefreshWith(Get(user.Refresh(SignInKey)));
        Assert.NotEqual((idToken, refreshToken), (user.IdToken, user.RefreshToken));
        // A wrong password is refused with an HTTP error, and the body keeps the server's
        // INVALID_PASSWORD code for the caller.
        var (error, body) = Fail(SignIn(SignInKey, Email, "wrong"));
        Assert.Equal(Refused, error);
        Assert.Contains("INVALID_PASSWORD", body);
    }

    [Fact]
    public void V1CallsGiveTheRawStoreAndDataDocuments()
    {
        // V1 calls return the response as a raw JSON string, so the test parses it before reading
        // any field.
        Assert.Equal("demo", (string)JObject.Parse(Get(V1.GetStore(Read, "DEMO")))["DatabaseId"]);
        Assert.Equal("Aviator", (string)JObject.Parse(Get(V1.GetData(Read, "DEMO")))["Glasses"]["aviator"]["Name"]);
    }

    [Fact]
    public void KeyDataBaseModelsAndStoreAppData()
    {
        // The Read key has no write access and is limited to the single store code DEMO.
        V2.KeyData key = Get(V2.GetKeyData(Read));
        Assert.False(key.WriteAccess);
        Assert.Equal(new[] { "DEMO" }, key.Codes);
        // The key order is checked too: the base models come back as aviator, round, panto.
        Assert.Equal(new[] { "aviator", "round", "panto" }, Get(V2.GetBaseModels(Read)).Keys);
        Assert.Equal("Panto", Get(V2.GetBaseModel(Read, "panto")).Name);
        V2.AppData data = Get(V2.GetStoreAppData(Read, "DEMO"));
        // Prepare must run before the lookups below, because it builds the tag lists and each
        // category's model list from the raw dictionaries.
        data.Prepare();
        Assert.Equal(new[] { "shape.round", "shape.pilot" }, data.TagCategories["shape"].Tags.Select(t => t.Id));
        Assert.Equal(new[] { "round" }, data.Categories["optical"].Models.Select(m => m.Id));
        Assert.Equal("https://files.example/aviator.bundle", data.Models["aviator"].GetAssetBundleUrl());
        Assert.Equal((true, false), (data.Models["aviator"].IsMultisize, data.Models["round"].IsMultisize));
    }

    [Fact]
    public void SizeInfoUploadsAndVersionBumpNeedWriteAccessAndShowInTheModel()
    {
        // A size table for model round: size s gets an offset with PositionZ 0.02, which is read
        // back at the end of the test.
        var sizes = new Dictionary<string, object> { ["round"] = new { s = new { Offset = new { PositionZ = 0.02f } } } };
        // The same payload is refused for the Read key. It is accepted for the Write key, which
        // reports one size updated.
        Assert.Equal((Refused, "The API key has no write access"), Fail(V2.UpdateSizeInfo(Read, sizes)));
        Assert.Equal("Updated 1 sizes", Get(V2.UpdateSizeInfo(Write, sizes)));
        V2.UploadUrl bundle = Get(V2.GetAssetBundleUploadUrl(Write, "round", V2.Platform.Android));
        // Uploading to the bare URL with a null third argument is rejected with
        // SignatureDoesNotMatch, while the overload taking the UploadUrl itself succeeds. Only
        // that second upload, bytes 1 and 2, is what the model later serves.
        Assert.Contains("SignatureDoesNotMatch", Upload(done => Uploading(bundle.Url, new byte[] { 1 }, (string)null, done)).Item2);
        Assert.True(Upload(done => Uploading(bundle, new byte[] { 1, 2 }, done)).Item1);
        Assert.True(Upload(done => Uploading(Get(V2.GetGlbUploadUrl(Write, "round", "round-tortoise-s")), new byte[] { 3 }, done)).Item1);
        Assert.Equal((Refused, "Unknown variant no-such-variant"), Fail(V2.GetGlbUploadUrl(Write, "round", "no-such-variant")));
        // The bump answers with the new version as a string, and the model read below carries the
        // same 4.
        Assert.Equal("4", Get(V2.BumpAssetBundleVersion(Write, "round")));

        V2.Model round = Get(V2.GetBaseModel(Read, "round"));
        Assert.Equal((0.02f, 4), (round.SizeDict["s"].Offset.PositionZ, round.AssetBundleVersion));
        Assert.Equal(new byte[] { 1, 2 }, Download(round.AssetBundleUrls["Android"]));
        Assert.Equal(new byte[] { 3 }, Download(round.VariantDict["round-tortoise-s"].GlbUrl));
    }

    [Fact]
    public void StoreByCodeAndStoreContent()
    {
        // The store and its measurements form each need their own Prepare before Colors and Fields
        // are checked.
        V20.Store store = Get(V20.GetStoreByCode(Read, "DEMO"));
        store.Prepare();
        store.MeasurementsForm.Prepare();
        Assert.Equal((true, "Buy", 2), (store.Enabled, store.ActionLabel, store.Colors.Count));
        Assert.Equal(new[] { "name", "email", "note" }, store.MeasurementsForm.Fields.Select(f => f.Id));
        V20.StoreContent content = Get(V20.GetStoreContent(Read, "store-demo"));
        content.Prepare();
        V20.ModelVariant variant = content.Models["aviator"].VariantDict["aviator-gold-m"];
        // Variant URLs carry the model's asset bundle version as a version query, here 4.
        Assert.Equal(("https://files.example/aviator.png?version=4", "https://files.example/aviator.bundle?version=4"), (variant.ImageUrl, variant.AssetBundleUrl));
        // Prepare links each variant to its model, and that model to the very category object held
        // in Categories, so Same passes.
        Assert.Same(content.Categories["sun"], variant.Model.Category);
        Assert.Equal((true, false), (content.Models["aviator"].IsMultisize, content.Models["round"].IsMultisize));
    }

    [Fact]
    public void FormsAreStoredOnlyWhereTheStoreTakesThem()
    {
        var values = new Dictionary<string, string> { ["email"] = "ann@example.com" };
        // The Read key may submit a measurements form to store-demo. The returned document echoes
        // the field values, the platform name and the encoded image.
        var measured = (JObject)Get(V20.SubmitMeasurementsForm(Read, "store-demo", values, RuntimePlatform.Android, new() { ["pd"] = 62.5f }, "aviator", "aviator-gold-m", "aGk="));
        Assert.Equal(("ann@example.com", "Android", "aGk="), ((string)measured["fieldValues"]["email"], (string)measured["platform"], (string)measured["encodedImage"]));
        var favourites = new Dictionary<string, Dictionary<string, bool>> { ["round"] = new() { ["round-tortoise-s"] = true } };
        // store-optic takes a favourites form and answers with the stored record's Id, here 2. It
        // refuses a measurements form as not enabled.
        Assert.Equal("2", (string)((JObject)Get(V20.SubmitFavoritesForm(Write, "store-optic", values, RuntimePlatform.Android, favourites)))["Id"]);
        Assert.Contains("not enabled", Fail(V20.SubmitMeasurementsForm(Write, "store-optic", values, RuntimePlatform.Android, new(), "round", "round-tortoise-s", null)).Item2);
    }

    [Fact]
    public void RecacheAndAssetFileUploadFromAPathAndFromAUrl()
    {
        // Recaching the asset raises the version in its image URL, here to 5.
        Assert.Equal("https://files.example/aviator.png?version=5", Get(V20.RecacheAsset(Write, "aviator-gold")).ImageUrl);
        // One file in a fresh temporary folder is the source for the path overload of Uploading.
        string storage = Directory.CreateTempSubdirectory().CreateSubdirectory("storage").FullName, file = Path.Combine(storage, "thumb.png");
        File.WriteAllBytes(file, new byte[] { 9 });
        V20.AssetFileUploadData thumbnail = Get(V20.UploadAssetFile(Write, "round-tortoise", "thumbnail_image"));
        Assert.True(Upload(done => thumbnail.Uploading(file, done)).Item1);
        V20.AssetFileUploadData bundle = Get(V20.UploadAssetFile(Write, "round-tortoise", "asset_bundle_android"));
        // The string overload is given a URL instead of a path, and the bundle found there ends up
        // served for the variant.
        Assert.True(Upload(done => bundle.Uploading("https://files.example/aviator.bundle", done)).Item1);

        V20.StoreContent content = Get(V20.GetStoreContent(Read, "store-demo"));
        content.Prepare();
        V20.ModelVariant variant = content.Models["round"].Variants[0];
        // The uploaded thumbnail replaces the variant's image URL with a storage URL at version 3,
        // and downloading it returns the single byte written above.
        Assert.Equal("https://storage.example/assets/round-tortoise/thumbnail_image?version=3", variant.ImageUrl);
        Assert.Equal(new byte[] { 9 }, Download(variant.ImageUrl));
        Assert.Equal(Download("https://files.example/aviator.bundle"), Download(variant.AssetBundleUrl));
    }

    [Fact]
    public void CallingWithAUserRefreshesAndRetriesOnceOnAnInvalidTokenAndPassesOtherFailures()
    {
        // Set first because this key is what the token refresh on the retry path uses.
        FirebaseApiKey = SignInKey;
        UserToken user = Get(SignIn(SignInKey, Email, Password));
        string idToken = user.IdToken;
        // This request itself posts a stale refresh token and fails with INVALID_REFRESH_TOKEN.
        // The user's IdToken still changes, which shows the failure triggered one refresh and
        // retry before the error was passed on.
        var stale = new V20.V20ApiRequest<object>
        {
            Url = "https://securetoken.googleapis.com/v1/token?key=" + SignInKey,
            PostData = Encoding.UTF8.GetBytes("{\"grant_type\":\"refresh_token\",\"refresh_token\":\"stale\"}"),
        };
        Assert.Contains("INVALID_REFRESH_TOKEN", Fail(stale, user).Item2);
        Assert.NotEqual(idToken, user.IdToken);

        idToken = user.IdToken;
        // An unknown API key is a different kind of failure: it is returned unchanged and the
        // user's token stays as it was.
        var (error, body) = Fail(V20.GetStoreByCode("unknown", "DEMO"), user);
        Assert.Equal((Refused, "Unknown API key"), (error, (string)JObject.Parse(body)["Message"]));
        Assert.Equal(idToken, user.IdToken);

        // An expired IdToken is refreshed and the call retried, so the store loads and the token
        // is replaced.
        user.IdToken = "expired";
        Assert.True(Get(V20.GetStoreByCode(Read, "DEMO"), user).Enabled);
        Assert.NotEqual("expired", user.IdToken);
    }
}
