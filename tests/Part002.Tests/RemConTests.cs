/*
 * Tests the remote-content loaders against file URLs written into a fresh temporary directory.
 * RemTexture shares one download between concurrent requests, keeps one cache entry per version
 * and reports failures through either callback form. RawImageRem switches between a placeholder,
 * its load indicator, its texture and its error indicator. An IAssetBundleEntry yields its named
 * asset or null. The constructor points the Host's temporary, persistent and streaming-assets
 * paths at that directory, and Dispose deletes it.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using TVRemConLib;
using UnityEngine;
using UnityEngine.StandIn;
using VelveRia.RequestLib;
using Xunit;

[Collection("Host")]
public class RemConTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own directory.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public RemConTests()
    {
        Host.Reset();
        Host.TemporaryCachePath = Path.Combine(dir, "temp");
        // A space in the path, as in a user's folder name.
        Host.PersistentDataPath = Path.Combine(dir, "app data");
        Host.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// Writes the bytes into the test directory and returns the file's absolute URI for use as a
    /// download URL.
    /// </summary>
    string Write(string name, byte[] bytes)
    {
        File.WriteAllBytes(Path.Combine(dir, name), bytes);
        return new Uri(Path.Combine(dir, name)).AbsoluteUri;
    }

    // The signature and IHDR chunk of a PNG: all that its size is read from.
    string Png(string name, int width, int height)
    {
        // Width and height go big-endian at offsets 16 and 20, after the 16 fixed bytes copied in
        // first.
        var bytes = new byte[33];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(bytes, 0);
        BinaryPrimitives.WriteInt32BigEndian(bytes.AsSpan(16), width);
        BinaryPrimitives.WriteInt32BigEndian(bytes.AsSpan(20), height);
        bytes[24] = 8;
        bytes[25] = 6;
        return Write(name, bytes);
    }

    /// <summary>
    /// Reads a non-public directory property of RemCon&lt;RemTexture, Texture2D&gt; from the
    /// RemTexture singleton. It returns no files when the directory doesn't exist yet.
    /// </summary>
    static string[] Files(string dirProperty)
    {
        var path = (string)typeof(RemCon<RemTexture, Texture2D>).GetProperty(dirProperty, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(RemTexture.Instance);
        return Directory.Exists(path) ? Directory.GetFiles(path) : new string[0];
    }

    static FieldInfo Field(string name) => typeof(RawImageRem).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// Each request gets its own new owner object.
    /// </summary>
    static Component Owner() => new GameObject("owner").transform;

    [Fact]
    public void TextureIsDownloadedOnceSharedCachedAndEachVersionIsItsOwnEntry()
    {
        var url = Png("a.png", 3, 2);
        Texture2D a = null, b = null, c = null;
        // Both requests are made before either finishes. They resolve to the same texture, leave
        // the temporary directory empty and leave one cache file.
        RemTexture.Get(Owner(), url, 1, t => a = t);
        RemTexture.Get(Owner(), url, 1, t => b = t);
        Assert.True(Host.RunUntil(() => a != null && b != null));
        Assert.Same(a, b);
        Assert.Equal((3, 2), (a.width, a.height));
        Assert.Empty(Files("TempDir"));
        Assert.Single(Files("CacheDir"));

        // With the source gone, the same version still comes from the cache; a new version fails
        // to download and reaches each owner's error callback, or its progress as Error.
        File.Delete(new Uri(url).LocalPath);
        RemTexture.Get(Owner(), url, 1, t => c = t);
        Assert.True(Host.RunUntil(() => c != null));
        Assert.Equal(3, c.width);
        int done = 0, errors = 0, progressErrors = 0;
        // Version 2 fails. The first owner hears through its error callback, the second through a
        // progress callback that receives Progress.Error.
        RemTexture.Get(Owner(), null, url, 2, new RemTexture.Callback(t => done++, () => errors++));
        RemTexture.Get(Owner(), null, url, 2, new RemTexture.Callback(t => done++, p => progressErrors += p == Progress.Error ? 1 : 0));
        Assert.True(Host.RunUntil(() => errors + progressErrors == 2));
        // Neither success callback ran, and the failed version added no cache file.
        Assert.Equal((0, 1, 1), (done, errors, progressErrors));
        Assert.Single(Files("CacheDir"));
    }

    [Fact]
    public void RawImageRemShowsThePlaceholderThenItsTextureOrItsErrorIndicator()
    {
        var image = new GameObject("image", typeof(RectTransform)).AddComponent<RawImageRem>();
        // Before any URL is given, the image shows a 1×1 placeholder.
        Assert.True(Host.RunUntil(() => image.texture != null));
        Assert.Equal((1, 1), (image.texture.width, image.texture.height));

        GameObject load = new GameObject("load"), error = new GameObject("error");
        Field("_loadIndicator").SetValue(image, load);
        Field("_errorIndicator").SetValue(image, error);
        var url = Png("b.png", 4, 2);
        // The URL is recorded and the load indicator is on. When loading ends, sizeDelta matches
        // the 4×2 texture.
        image.GetTexture(url);
        Assert.Equal(url, Field("_lastUrl").GetValue(image));
        Assert.True(load.activeSelf);
        Assert.False(error.activeSelf);
        Assert.True(Host.RunUntil(() => !load.activeSelf));
        Assert.False(error.activeSelf);
        Assert.Equal(new Vector2(4, 2), image.rectTransform.sizeDelta);

        // For a missing file, the error indicator turns on, the load indicator turns off and the
        // previous 4-wide texture stays.
        image.GetTexture(url + ".missing");
        Assert.True(Host.RunUntil(() => error.activeSelf));
        Assert.False(load.activeSelf);
        Assert.Equal(4, image.texture.width);
    }

    /// <summary>
    /// Test entry with a fixed version of 1. URL and id are set per case.
    /// </summary>
    class Entry : IAssetBundleEntry
    {
        public string AssetBundleUrl { get; set; }
        public int AssetBundleVersion => 1;
        public string AssetBundleId { get; set; }
    }

    [Fact]
    public void AssetBundleEntryGetsItsNamedAssetOrNull()
    {
        // The bundle file's text lists one asset, frame, of type GameObject. The broken file is
        // three arbitrary bytes.
        var bundle = Write("bundle", Encoding.UTF8.GetBytes("{\"assets\": {\"frame\": {\"type\": \"GameObject\"}}}"));
        var broken = Write("broken", new byte[] { 1, 2, 3 });
        var logs = new List<string>();
        Application.logMessageReceived += (message, stack, type) => logs.Add(message);
        var got = new GameObject[3];
        int count = 0;
        var entries = new[] { (bundle, "frame"), (bundle, "lens"), (broken, "frame") };
        for (int i = 0; i < entries.Length; i++)
        {
            // Copies the loop index so each callback writes to its own slot.
            int n = i;
            new Entry { AssetBundleUrl = entries[i].Item1, AssetBundleId = entries[i].Item2 }
                .Get<GameObject>(Owner(), asset => { got[n] = asset; count++; });
        }
        // Every request calls back once. The missing asset name and the unreadable bundle both
        // give null, and the log lists the bundle's contents.
        Assert.True(Host.RunUntil(() => count == 3));
        Assert.Equal("frame", got[0].name);
        Assert.Null(got[1]);
        Assert.Null(got[2]);
        Assert.Contains("Bundle contents:\nframe", logs);
    }
}
