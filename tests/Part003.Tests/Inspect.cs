using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine.StandIn;

// Drives an inspector as the editor does: one OnInspectorGUI pass, returning what it drew.
static class Inspect
{
    /// <summary>A fresh host in edit mode, with nothing queued or drawn.</summary>
    public static void Reset()
    {
        Host.Reset();
        Host.IsPlaying = false;
        GUIHost.Clear();
    }

    public static T Create<T>(UnityEngine.Object target) where T : Editor => (T)Editor.CreateEditor(target);

    public static List<GUIHost.Drawn> Draw(Editor editor)
    {
        GUIHost.Log.Clear();
        editor.OnInspectorGUI();
        return GUIHost.Log.ToList();
    }

    public static List<string> Labels(this List<GUIHost.Drawn> drawn) => drawn.Select(d => d.Label).ToList();

    public static GUIHost.Drawn Find(this List<GUIHost.Drawn> drawn, string label) => drawn.Single(d => d.Label == label);
}
