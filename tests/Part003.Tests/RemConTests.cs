/*
 * Tests the inspectors of the remote-content components, with the host's cache and persistent
 * paths pointed at a fresh temporary directory that Dispose deletes. One fact fills each
 * component's cache and checks the size label and the clear button. The other checks that Get
 * appears only in play mode and loads a file URL into the image's texture.
 */
using System;
using System.IO;
using System.Reflection;
using TVRemConLib;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Host")]
public class RemConTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public RemConTests()
    {
        Inspect.Reset();
        Host.TemporaryCachePath = Host.PersistentDataPath = dir;
    }

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void CacheInspectorsShowTheCacheSizeAndClearIt()
    {
        foreach (Component remCon in new Component[] { RemTexture.Instance, RemAssetBundle.Instance })
        {
            // CacheDir is a non-public instance property declared on the components' base class,
            // so reflection looks it up on BaseType.
            var cache = (string)remCon.GetType().BaseType.GetProperty("CacheDir", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(remCon);
            Directory.CreateDirectory(cache);
            File.WriteAllBytes(Path.Combine(cache, "a"), new byte[1024]);
            File.WriteAllBytes(Path.Combine(cache, "b"), new byte[512]);
            var editor = Editor.CreateEditor(remCon);
            // The two files hold 1024 plus 512 bytes, 1536 in all, shown as 1.5 KB.
            Assert.Contains("Size: 1.5 KB", Inspect.Draw(editor).Labels());
            GUIHost.Click("Clear Cache Directory");
            Inspect.Draw(editor);
            Assert.Empty(Directory.GetFiles(cache));
            Assert.Contains("Size: 0 B", Inspect.Draw(editor).Labels());
        }
    }

    [Fact]
    public void RawImageRemEditorGetsTheUrlInPlayMode()
    {
        var image = new GameObject("image").AddComponent<RawImageRem>();
        var editor = Inspect.Create<RawImageRemEditor>(image);
        Assert.DoesNotContain("Get", Inspect.Draw(editor).Labels());
        Host.IsPlaying = true;
        // The signature and IHDR chunk of a 3x2 PNG: all that its size is read from.
        var png = new byte[33];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6 }.CopyTo(png, 0);
        File.WriteAllBytes(Path.Combine(dir, "photo.png"), png);
        GUIHost.Set("Last Url", new Uri(Path.Combine(dir, "photo.png")).AbsoluteUri);
        GUIHost.Click("Get");
        Inspect.Draw(editor);
        Assert.True(Host.RunUntil(() => image.texture != null && image.texture.width == 3));
    }
}
