// Stand-in for TMPro.EditorUtilities.TMP_BaseEditorPanel and TMP_EditorPanelUI: the text inspector, drawing the text component's serialized fields.
using UnityEditor;

namespace TMPro.EditorUtilities
{
    public abstract class TMP_BaseEditorPanel : Editor
    {
        protected SerializedProperty m_TextProp;
        protected SerializedProperty m_FontSizeProp;

        protected virtual void OnEnable()
        {
            m_TextProp = serializedObject.FindProperty("m_text");
            m_FontSizeProp = serializedObject.FindProperty("m_fontSize");
        }

        /// <summary>
        /// Draws the fields plainly, while TextMesh Pro's panel lays out its own sections.
        /// </summary>
        public override void OnInspectorGUI() => DrawFieldsOf(typeof(TextMeshProUGUI));

        private void DrawAlignment()
        {
            EditorGUILayout.PropertyField(serializedObject.FindProperty("m_HorizontalAlignment"));
            EditorGUILayout.PropertyField(serializedObject.FindProperty("m_VerticalAlignment"));
        }
    }

    public class TMP_EditorPanelUI : TMP_BaseEditorPanel
    {
    }
}
