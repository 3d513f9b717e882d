/*
 * Runs LensonApi requests and checks the decoded results and the error bodies. It covers version
 * checks, sign-in and token refresh, V1 raw documents, V2 key data, models, uploads and version
 * bumps, and V20 stores, content, forms, recaching and asset uploads. Every request goes through
 * Get or Fail, which run its Calling through Call; Get unwraps the success with Ok, and Fail
 * returns the response body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static LensonApi;

[Collection("Host")]
public class ApiLensonTests : ApiServerFixture
{
    static T Get<T>(ApiRequest<T> request) => Ok(Call<T>(request.Calling));
    /// <summary>
    /// The V20 overloads wrap Calling in a two-argument delegate, so a signed-in user can be passed
    /// as its third argument; user defaults to null.
    /// </summary>
    static T Get<T>(V20.V20ApiRequest<T> request, UserToken user = null) => Ok(Call<T>((ok, error) => request.Calling(ok, error, user)));
    static string Fail<T>(ApiRequest<T> request) => Call<T>(request.Calling).Body;
    static string Fail<T>(V20.V20ApiRequest<T> request, UserToken user = null) => Call<T>((ok, error) => request.Calling(ok, error, user)).Body;

    [Fact]
    public void ValidatingVersionIsTrueOnlyForASupportedVersion()
    {
        Assert.True(Get(ValidatingVersion("2.1")));
        Assert.False(Get(ValidatingVersion("1.0")));
    }

    [Fact]
    public void SignInGivesTokensThatRefreshReplacesAndThatSignedInCallsCarry()
    {
        UserToken user = Get(SignIn(SignInKey, Email, Password));
        Assert.Equal(("u-editor", "Catalogue Editor"), (user.UserId, user.DisplayName));
        var (idToken, refreshToken) = (user.IdToken, user.RefreshToken);
        // Refresh returns new tokens, and RefreshWith stores them on the user. Both the id token
        // and the refresh token are expected to change.
        user.RefreshWith(Get(user.Refresh(SignInKey)));
        Assert.NotEqual(idToken, user.IdToken);
        Assert.NotEqual(refreshToken, user.RefreshToken);
        Assert.True(Get(V20.GetStoreByCode(Read, "DEMO"), user).Enabled);
        // The same user with a changed id token is refused, and the error body begins with the
        // server's message.
        user.IdToken = "forged";
        Assert.StartsWith("Invalid token", Fail(V20.GetStoreByCode(Read, "DEMO"), user));
        Assert.Contains("INVALID_PASSWORD", Fail(SignIn(SignInKey, Email, "wrong")));
    }

    [Fact]
    public void V1CallsGiveTheRawStoreAndDataDocuments()
    {
        // V1 calls return the JSON text itself, so the test parses it with JObject.
        Assert.Equal("demo", (string)JObject.Parse(Get(V1.GetStore(Read, "DEMO")))["DatabaseId"]);
        Assert.Equal("Aviator", (string)JObject.Parse(Get(V1.GetData(Read, "DEMO")))["Glasses"]["aviator"]["Name"]);
    }

    [Fact]
    public void KeyDataAndBaseModels()
    {
        V2.KeyData key = Get(V2.GetKeyData(Write));
        Assert.True(key.WriteAccess);
        // The write key reaches both DEMO and OPTIC; the read key is refused OPTIC in the last
        // test.
        Assert.Equal(new[] { "DEMO", "OPTIC" }, key.Codes);
        Assert.Equal(new[] { "aviator", "round", "panto" }, Get(V2.GetBaseModels(Read)).Keys);
        Assert.Equal(3, Get(V2.GetBaseModel(Read, "round")).AssetBundleVersion);
    }

    [Fact]
    public void StoreAppDataPreparesOrderedListsBackLinksAndCategories()
    {
        V2.AppData data = Get(V2.GetStoreAppData(Read, "DEMO"));
        // Prepare runs before any lookup. The ordered lists, the variants' Model back-links and
        // the category links read below are expected to come from it.
        data.Prepare();
        V2.Model aviator = data.Models["aviator"];
        Assert.Equal(new[] { "black", "gold" }, aviator.Colors.Select(c => c.Id));
        Assert.Equal(new[] { "aviator-black-l", "aviator-gold-m" }, aviator.Variants.Select(v => v.Id));
        Assert.Same(aviator, aviator.Variants[0].Model);
        Assert.Same(data.Categories["sun"], aviator.Category);
        Assert.Equal(new[] { aviator }, data.Categories["sun"].Models);
        // Looks up the gold colour, then that colour's variant in size m.
        Assert.Equal("aviator-gold-m", aviator.ColorDict["gold"].WithSizeOrDefault(aviator.SizeDict["m"]).Id);
        Assert.Equal(new[] { "sun", "optical" }, data.Categories.Keys);
    }

    [Fact]
    public void SizeInfoUploadsAndVersionBumpNeedWriteAccessAndShowInTheModel()
    {
        // Nested anonymous objects give the upload the shape model, size, Measurements, LensWidth.
        var sizes = new Dictionary<string, object> { ["round"] = new { s = new { Measurements = new { LensWidth = 0.05f } } } };
        Assert.Equal("The API key has no write access", Fail(V2.UpdateSizeInfo(Read, sizes)));
        Get(V2.UpdateSizeInfo(Write, sizes));
        V2.UploadUrl bundle = Get(V2.GetAssetBundleUploadUrl(Write, "round", V2.Platform.iOS));
        // Giving the raw URL with a text/plain content type is refused with SignatureDoesNotMatch
        // in Item2. The overload given the whole UploadUrl succeeds.
        Assert.Contains("SignatureDoesNotMatch", Upload(done => Uploading(bundle.Url, new byte[] { 1 }, "text/plain", done)).Item2);
        Assert.True(Upload(done => Uploading(bundle, new byte[] { 1, 2 }, done)).Item1);
        Assert.True(Upload(done => Uploading(Get(V2.GetGlbUploadUrl(Write, "round", "round-tortoise-s")), new byte[] { 3 }, done)).Item1);
        // The bump answers with the new version as a string; the model read below carries it as
        // the number 4.
        Assert.Equal("4", Get(V2.BumpAssetBundleVersion(Write, "round")));

        V2.Model round = Get(V2.GetBaseModel(Read, "round"));
        Assert.Equal((0.05f, 4), (round.SizeDict["s"].Measurements.LensWidth, round.AssetBundleVersion));
        // Each uploaded file comes back from the URL that the model now lists.
        Assert.Equal(new byte[] { 1, 2 }, Download(round.AssetBundleUrls["iOS"]));
        Assert.Equal(new byte[] { 3 }, Download(round.VariantDict["round-tortoise-s"].GlbUrl));
    }

    [Fact]
    public void StoreByCodePreparesFormsColoursAndSprites()
    {
        V20.Store store = Get(V20.GetStoreByCode(Read, "DEMO"));
        store.Prepare();
        Assert.Equal(new[] { "name", "email", "note" }, store.MeasurementsForm.Fields.Select(f => f.Id));
        Assert.Equal(("Your favourites", "Saved"), (store.FavoritesForm.Prompt.Title, store.FavoritesForm.Success.Title));
        Assert.Equal(new[] { 0 }, store.Colors.Keys);
        Assert.Equal("https://files.example/logo.png", store.Sprites[0].Url);
    }

    [Fact]
    public void StoreContentPreparesUrlsWithTheVersionTakenOut()
    {
        // Content is fetched by store id, not by store code as in the V20 store call.
        V20.StoreContent content = Get(V20.GetStoreContent(Read, "store-demo"));
        content.Prepare();
        V20.ModelVariant variant = content.Models["aviator"].Variants.Single(v => v.Id == "aviator-gold-m");
        // Both URLs are compared as Uri values, with the version moved into ImageVersion and
        // AssetBundleVersion, here 4.
        Assert.Equal((new Uri("https://files.example/aviator.png"), 4L), (new Uri(variant.ImageUrl), variant.ImageVersion));
        Assert.Equal((new Uri("https://files.example/aviator.bundle"), 4L), (new Uri(variant.AssetBundleUrl), variant.AssetBundleVersion));
        Assert.Equal(new[] { content.Models["round"] }, content.Categories["optical"].Models);

        // No bundle for this platform: the variant is prepared without one.
        Host.Platform = RuntimePlatform.IPhonePlayer;
        // Content is fetched and prepared again so that Prepare runs under the new platform.
        content = Get(V20.GetStoreContent(Read, "store-demo"));
        content.Prepare();
        Assert.Null(content.Models["aviator"].Variants.Single(v => v.Id == "aviator-gold-m").AssetBundleUrl);
    }

    [Fact]
    public void FormsAreStoredOnlyWhereTheStoreTakesThem()
    {
        var values = new Dictionary<string, string> { ["name"] = "Ann" };
        // A read key may submit to store-demo. The echo shows the platform in lower case and the
        // measurement value as sent.
        var measured = (JObject)Get(V20.SubmitMeasurementsForm(Read, "store-demo", values, RuntimePlatform.Android, new() { ["pd"] = 62.5f }, "aviator", "aviator-gold-m", null));
        Assert.Equal(("Ann", "android", 62.5f), ((string)measured["FieldValues"]["name"], (string)measured["Platform"], (float)measured["Measurements"]["pd"]));
        var favourites = new Dictionary<string, Dictionary<string, bool>> { ["round"] = new() { ["round-tortoise-s"] = true } };
        Assert.Equal("2", (string)((JObject)Get(V20.SubmitFavoritesForm(Write, "store-optic", values, RuntimePlatform.Android, favourites)))["Id"]);
        // The write key is refused here too, so this refusal follows the store rather than the
        // key.
        Assert.Contains("not enabled", Fail(V20.SubmitMeasurementsForm(Write, "store-optic", values, RuntimePlatform.Android, new(), "round", "round-tortoise-s", null)));
    }

    [Fact]
    public void RecacheAndAssetFileUploadRaiseTheVersionInStoreContent()
    {
        // Recaching returns the image URL with the raised version in its query.
        Assert.Equal("https://files.example/round.png?version=2", Get(V20.RecacheAsset(Write, "round-tortoise")).ImageUrl);
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, new byte[] { 7 });
        // The upload data targets variant round-tortoise on android; its Uploading sends the temp
        // file's single byte.
        V20.AssetFileUploadData upload = Get(V20.UploadAssetFile(Write, "round-tortoise", "android"));
        Assert.True(Upload(done => upload.Uploading(file, done)).Item1);
        V20.StoreContent content = Get(V20.GetStoreContent(Read, "store-demo"));
        content.Prepare();
        V20.ModelVariant variant = content.Models["round"].Variants[0];
        // After the upload, the prepared variant points at the stored file with version 3, and
        // downloading it gives back the byte written.
        Assert.Equal((new Uri("https://storage.example/assets/round-tortoise/android"), 3L), (new Uri(variant.AssetBundleUrl), variant.AssetBundleVersion));
        Assert.Equal(new byte[] { 7 }, Download(variant.AssetBundleUrl));
    }

    [Fact]
    public void RefusalsReachOnErrorWithTheServersMessage()
    {
        // Each refusal passes on the server's message unchanged: an unknown key, a read key on a
        // write call, a key without access to the store, and an unknown store code.
        Assert.Equal("Unknown API key", Fail(V20.GetStoreByCode("unknown", "DEMO")));
        Assert.Equal("The API key has no write access", Fail(V20.RecacheAsset(Read, "round-tortoise")));
        Assert.Equal("The API key has no access to store OPTIC", Fail(V2.GetStoreAppData(Read, "OPTIC")));
        Assert.Equal("Unknown store code NONE", Fail(V1.GetStore(Write, "NONE")));
    }
}
