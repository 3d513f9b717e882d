// Stand-in for UnityEngine.GUI and GUILayout: controls report to StandIn.GUIHost and return the values it hands in.
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, Button ignores its position, Label ignores its style, and layout options and
    /// horizontal groups do nothing.
    /// </summary>
    public static class GUI
    {
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }

        public static bool Button(Rect position, string text) => GUIHost.Button(text);
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUIHost.Button(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUIHost.Draw("Label", text);
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
    }
}
