/*
 * Tests a set of editor helpers, one per fact: KvDictDrawer filling and editing a serialized
 * key-value list, AndroidXmlDocument queries and saving, EditorMainThreadDispatcher, the
 * EditorUtils layout and field helpers, EditPrefab, ScriptlessEditor and RaycastTargetEditor.
 * Holder gives the editor facts a component with one object field and one int field. Manifest adds
 * an android:label query on top of AndroidXmlDocument. The constructor resets the host before each
 * fact, so clicks and values set by one fact cannot reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using LorneRen;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using VelveRia;
using Xunit;

public class Holder : MonoBehaviour
{
    public GameObject Prefab;
    public int Count;
}

class Manifest : AndroidXmlDocument
{
    public Manifest(string path) : base(path) { }
    /// <summary>
    /// _namespace is passed as the namespace manager so the android: prefix in the XPath resolves
    /// to the Android namespace written into the test file.
    /// </summary>
    public XmlNode Label => SelectSingleNode("/manifest/application/@android:label", _namespace);
}

[Collection("Host")]
public class HelperTests
{
    public HelperTests()
    {
        Inspect.Reset();
    }

    [Fact]
    public void KvDictDrawersRefillFromADictionaryAddTheFirstUnusedIdAndDeleteAPair()
    {
        var definition = ScriptableObject.CreateInstance<ThemeDefinition>();
        var so = new SerializedObject(definition);
        // SetFromDict runs twice, first with id 9 and then with 0, 1 and 3; the assert below shows
        // the second call replaces the list rather than appending to it, so 9 is gone.
        foreach (var ids in new[] { new[] { 9 }, new[] { 0, 1, 3 } })
            KvDictDrawer.SetFromDict(so.FindProperty("_colorSlots"), ids.ToDictionary(id => id, id => "slot " + id), (p, v) => p.stringValue = v);
        so.ApplyModifiedProperties();
        Assert.Equal(new[] { 0, 1, 3 }, ThemeDefinition.ColorSlots.Select(s => s.Id));
        var editor = Inspect.Create<ThemeDefinitionEditor>(definition);
        GUIHost.Set("Color Slots", true);
        // With ids 0, 1 and 3 present, Add item takes the first unused id, 2, and appends it at
        // the end.
        GUIHost.Click("Add item");
        Inspect.Draw(editor);
        Assert.Equal(new[] { 0, 1, 3, 2 }, ThemeDefinition.ColorSlots.Select(s => s.Id));
        // The result 1, 3, 2 shows that the Delete clicked is the one on the first pair, id 0.
        GUIHost.Click("Delete");
        Inspect.Draw(editor);
        Assert.Equal(new[] { 1, 3, 2 }, ThemeDefinition.ColorSlots.Select(s => s.Id));
    }

    [Fact]
    public void AndroidXmlDocumentAnswersAndroidPrefixedQueriesAndSaves()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><manifest xmlns:android=\"" + AndroidXmlDocument.AndroidXmlNamespace +
                                "\"><application android:label=\"Shop\" /></manifest>");
        var doc = new Manifest(path);
        Assert.Equal("Shop", doc.Label.Value);
        doc.Label.Value = "Lorne";
        Assert.Equal(path, doc.Save());
        Assert.Equal("Lorne", new Manifest(path).Label.Value);
        var copy = doc.SaveAs(path + ".xml");
        Assert.Equal((byte)'<', File.ReadAllBytes(copy)[0]);
        // The copy's first byte is '<', so no byte order mark is written before the declaration,
        // and child elements are indented by two spaces.
        Assert.Contains("\n  <application", File.ReadAllText(copy));
    }

    [Fact]
    public async Task MainThreadDispatcherRunsActionsQueuedFromAnotherThreadOnTheNextEditorUpdate()
    {
        var enqueue = EditorMainThreadDispatcher.GetEnqueuer();
        int? ranOn = null;
        await Task.Run(() => enqueue(() => ranOn = Environment.CurrentManagedThreadId));
        // After the await the action has been queued from a pool thread but has not run; it runs
        // only during Host.Frame, on the test thread.
        Assert.Null(ranOn);
        Host.Frame();
        Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
    }

    [Fact]
    public void EditorUtilsSplitRowsRunAnEditorAndTakeOnlyAssetsInAPrefabField()
    {
        // Of the 300 width, 0.4 is 120 and 0.6 is 180; each part gives 5 to a 10-unit gap, so left
        // spans 10 to 125 and right spans 135 to 310.
        var (left, right) = EditorUtils.SplitPosition(new Rect(10, 0, 300, 18), .4f);
        Assert.Equal((10f, 115f, 135f, 175f), (left.x, left.width, right.x, right.width));
        var (l, mid, r) = EditorUtils.SplitPositionMid();
        // The widths are rounded to three places before comparing, so float error in the split
        // cannot fail the test.
        Assert.Equal(new[] { 95f, 92.5f, 92.5f, 207.5f }, new[] { l.width, mid.width, r.width, r.x - l.x }.Select(f => MathF.Round(f, 3)));

        var holder = new GameObject("holder").AddComponent<Holder>();
        // The value set on the serialized property reaches the component, so UsingEditor applies
        // the editor's changes after running the action.
        EditorUtils.UsingEditor<Editor>(holder, e => e.serializedObject.FindProperty("Count").intValue = 3);
        Assert.Equal(3, holder.Count);
        var prefab = new SerializedObject(holder).FindProperty("Prefab");
        // A scene object set into the prefab field is rejected and the property stays null; the
        // saved prefab asset set next is taken.
        GUIHost.Set("Prefab", new GameObject("in scene"));
        EditorUtils.PrefabField(prefab);
        Assert.Null(prefab.objectReferenceValue);
        var asset = PrefabUtility.SaveAsPrefabAsset(new GameObject("Frame"), "Assets/Frame.prefab");
        GUIHost.Set("Prefab", asset);
        EditorUtils.PrefabField(prefab);
        Assert.Same(asset, prefab.objectReferenceValue);
    }

    [Fact]
    public void EditPrefabSavesThePrefabAndUnloadsItsContentsOnDispose()
    {
        var prefab = PrefabUtility.SaveAsPrefabAsset(new GameObject("Frame"), "Assets/Frame.prefab");
        GameObject contents;
        using (var edit = new EditPrefab(prefab))
        {
            contents = edit.Prefab;
            new GameObject("Lens").transform.parent = contents.transform;
        }

        // Unity's overloaded == is true for a destroyed object, so this shows the opened contents
        // were unloaded when the using block ended.
        Assert.True(contents == null);
        Assert.NotNull(AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Frame.prefab").transform.Find("Lens"));
    }

    [Fact]
    public void ScriptlessEditorDrawsEveryFieldButTheScript()
    {
        var holder = new GameObject("holder").AddComponent<Holder>();
        Assert.Equal(new[] { "Script", "Prefab", "Count" }, Inspect.Draw(Editor.CreateEditor(holder)).Labels());
        Assert.Equal(new[] { "Prefab", "Count" }, Inspect.Draw(Editor.CreateEditor(holder, typeof(ScriptlessEditor))).Labels());
    }

    [Fact]
    public void RaycastTargetEditorDrawsOnlyTheRaycastControls()
    {
        var target = new GameObject("hit").AddComponent<RaycastTarget>();
        // The toggle is set to false before the draw; the assert below shows the draw wrote it
        // back to the component.
        GUIHost.Set("Raycast Target", false);
        Assert.Equal(new[] { "Raycast Target" }, Inspect.Draw(Inspect.Create<RaycastTargetEditor>(target)).Labels());
        Assert.False(target.raycastTarget);
    }
}
