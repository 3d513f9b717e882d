// Plays the host for the project's code: builds a scene of its components on the stand-in engine, runs a few
// frames and prints what each produced. The API server stand-in must be running, with LORNEREN_API_SERVER
// pointing at it (see the README).
extern alias p001;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorneRen;
using TVRemConLib;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using VelviNix;
using Quamemex = p001::QuamemexApi;

static class Program
{
    const string ApiKey = "demo-read-key", StoreCode = "DEMO";

    class Runner : MonoBehaviour { }

    static void Main()
    {
        Host.Reset();
        // Theme, Glasses and Scaler run with IsPlaying off. Texture and Catalogues run only after
        // it is turned on.
        Host.IsPlaying = false;
        Host.Platform = RuntimePlatform.Android;
        // This gives an aspect ratio of 1920/1080 = 1.778, which the canvas scaler's result
        // depends on.
        Host.SetScreen(1920, 1080);
        Theme();
        Glasses();
        Scaler();
        Host.IsPlaying = true;
        Texture();
        Catalogues();
    }

    /// <summary>Sets serialized fields by path, as a loaded scene holds them.</summary>
    static T Fill<T>(T target, params (string path, object value)[] values) where T : UnityEngine.Object
    {
        var so = new SerializedObject(target);
        foreach (var (path, value) in values)
        {
            // A path ending in .Array.size names the array itself, so "a.Array.size" resolves "a"
            // and sets its arraySize.
            var property = so.FindProperty(path.Replace(".Array.size", ""));
            // The checks run in order. Anything that is not an Object, bool or int goes through
            // Convert.ToSingle, so 0f and 1f are written as floats.
            if (path.EndsWith(".Array.size")) property.arraySize = (int)value;
            else if (value is UnityEngine.Object o) property.objectReferenceValue = o;
            else if (value is bool b) property.boolValue = b;
            else if (value is int i) property.intValue = i;
            else property.floatValue = Convert.ToSingle(value);
        }
        // The target sees none of the values until they are applied here.
        so.ApplyModifiedProperties();
        return target;
    }

    static Transform At(string name, Transform parent, float x, float y = 0)
    {
        var t = new GameObject(name).transform;
        // Passing false keeps x and y as offsets from the parent rather than world positions.
        t.SetParent(parent, false);
        t.localPosition = new Vector3(x, y, 0);
        return t;
    }

    static void Theme()
    {
        ScriptableObject.CreateInstance<ThemeMeta>();
        ScriptableObject.CreateInstance<ThemeDefinition>();
        var theme = new GameObject("Dark").AddComponent<Theme>();
        theme.GetOrAddDictDef<ThemeColors>().OverrideItems(new Dictionary<int, Color> { [1] = new Color(.9f, .3f, .1f, 1) });
        var label = Fill(new GameObject("Title").AddComponent<TText>(), ("_textColor._id", 1));

        var inspector = Editor.CreateEditor(theme);
        // The click is queued before drawing, so the button that OnInspectorGUI draws receives it.
        GUIHost.Click("Set this theme");
        inspector.OnInspectorGUI();
        Console.WriteLine($"Theme inspector drew: {string.Join(", ", GUIHost.Log.Select(d => $"{d.Kind} '{d.Label}'"))}");
        Console.WriteLine($"Selected theme: {ThemeMetaEditor.GetTheme().name}; title colour {label.color}");
    }

    static void Glasses()
    {
        var glasses = new GameObject("Glasses");
        var bridgeData = glasses.AddComponent<FrameBridgeData>();
        var left = At("LeftFrame", glasses.transform, -.03f);
        var right = At("RightFrame", glasses.transform, .03f);
        Fill(bridgeData, ("_defaultBridge", new GameObject("DefaultBridge")), ("_leftFrame", left), ("_rightFrame", right),
            ("_leftBridgeAnchor", At("LeftBridgeAnchor", left, .01f, .01f)), ("_rightBridgeAnchor", At("RightBridgeAnchor", right, -.01f, .01f)));
        var frame = Fill(glasses.GetComponent<FrameData>(), ("_rightTempleAnchor", At("RightTempleAnchor", glasses.transform, .07f)));
        var bridge = new GameObject("Bridge").AddComponent<BridgeData>();
        Fill(bridge, ("_leftAnchor", At("L", bridge.transform, -.012f)), ("_rightAnchor", At("R", bridge.transform, .012f)));
        var temples = new GameObject("Temples").AddComponent<TempleData>();
        Fill(temples, ("_leftTemple", At("TempleL", temples.transform, 0)), ("_rightTemple", At("TempleR", temples.transform, 0)));

        frame.Validate();
        bridgeData.SetBridge(bridge);
        temples.ToAnchors(frame.LeftTempleAnchor, frame.RightTempleAnchor);
        Host.Frame();
        Console.WriteLine($"Glasses: frames at {left.position} and {right.position}, bridge {bridge.Width:0.000} wide at {bridge.transform.position}, " +
            $"temples at {frame.LeftTempleAnchor.position} and {frame.RightTempleAnchor.position}");
    }

    static void Scaler()
    {
        var canvas = new GameObject("Canvas");
        // AddComponent on an inactive object defers the scaler's enable code until
        // SetActive(true), which runs after the fields are filled.
        canvas.SetActive(false);
        // The default match is 0. Of four aspect-ratio entries only entry 2 is enabled, with match
        // 1.
        var scaler = Fill(canvas.AddComponent<ResponsiveCanvasScaler>(), ("_settingGroup.Default.MatchWidthOrHeight.Value", 0f),
            ("_settingGroup.AspectRatios.Array.size", 4), ("_settingGroup.AspectRatios.Array.data[2].Enabled", true),
            ("_settingGroup.AspectRatios.Array.data[2].MatchWidthOrHeight.Enabled", true),
            ("_settingGroup.AspectRatios.Array.data[2].MatchWidthOrHeight.Value", 1f));
        canvas.SetActive(true);
        Console.WriteLine($"Canvas scaler on a {Screen.width}x{Screen.height} screen ({DeviceInfo.AspectRatio}): match width or height {scaler.matchWidthOrHeight}");
    }

    static void Run(IEnumerator routine)
    {
        bool done = false;
        // Runner only hosts the coroutine. Then sets done once the routine, nested yields
        // included, has finished.
        new GameObject("Caller").AddComponent<Runner>().StartCoroutine(Then(routine, () => done = true));
        // A false result means done never became true, so the call gave no answer.
        if (!Host.RunUntil(() => done))
            Console.WriteLine("  (no answer)");
    }

    static IEnumerator Then(IEnumerator routine, Action done)
    {
        // Yielding the enumerator runs it as a nested coroutine, so done() follows only after it
        // ends.
        yield return routine;
        done();
    }

    static void Texture()
    {
        var image = new GameObject("Picture").AddComponent<RawImageRem>();
        // The component sets a placeholder on its own. Waiting for it keeps the later comparison
        // from treating null as the placeholder.
        Host.RunUntil(() => image.texture != null);
        var placeholder = image.texture;
        image.GetTexture("https://files.example/aviator.png");
        Host.RunUntil(() => image.texture != placeholder);
        Console.WriteLine($"RawImageRem: placeholder {placeholder.width}x{placeholder.height}, then {image.texture.width}x{image.texture.height} fetched through the cache, size {image.rectTransform.sizeDelta}");
    }

    static void Catalogues()
    {
        Action<string, string> failed = (error, body) => Console.WriteLine($"  failed: {error} {body}");
        Run(LensonApi.V2.GetStoreAppData(ApiKey, StoreCode).Calling(data =>
        {
            data.Prepare();
            Console.WriteLine($"LensonApi store {StoreCode}: {string.Join("; ", data.Categories.Values.OrderBy(c => c.Order).Select(c => $"{c.Name}: {string.Join(", ", c.Models.Select(m => m.Name))}"))}");
        }, failed));
        Run(Quamemex.V2.GetStoreAppData(ApiKey, StoreCode).Calling(data =>
        {
            data.Prepare();
            Console.WriteLine($"QuamemexApi store {StoreCode}: {string.Join(", ", data.Models.Values.Select(m => $"{m.Name} ({m.Colors.Count} colours)"))}");
        }, failed));
    }
}
