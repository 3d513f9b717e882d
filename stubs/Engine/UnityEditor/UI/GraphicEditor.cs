// Stand-in for UnityEditor.UI.GraphicEditor: draws the Graphic's serialized fields; RaycastControlsGUI draws m_RaycastTarget.
using UnityEngine.UI;

namespace UnityEditor.UI
{
    public class GraphicEditor : Editor
    {
        protected SerializedProperty m_RaycastTarget;

        protected virtual void OnEnable() => m_RaycastTarget = serializedObject.FindProperty("m_RaycastTarget");

        public override void OnInspectorGUI() => DrawFieldsOf(typeof(Graphic));

        protected void RaycastControlsGUI() => EditorGUILayout.PropertyField(m_RaycastTarget);
    }
}
