// Stand-in for UnityEngine.GUIContent, GUIStyle and GUILayoutOption: a control's label, style and layout option.
namespace UnityEngine
{
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");
        public string text;

        public GUIContent() : this("") { }
        public GUIContent(string text) => this.text = text;
    }

    public class GUIStyle
    {
        public string name;
    }

    public sealed class GUILayoutOption
    {
    }
}
