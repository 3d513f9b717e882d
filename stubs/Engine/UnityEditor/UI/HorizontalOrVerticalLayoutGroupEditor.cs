// Stand-in for UnityEditor.UI.HorizontalOrVerticalLayoutGroupEditor: draws the layout group's serialized fields.
using UnityEngine.UI;

namespace UnityEditor.UI
{
    public class HorizontalOrVerticalLayoutGroupEditor : Editor
    {
        protected virtual void OnEnable() { }

        public override void OnInspectorGUI() => DrawFieldsOf(typeof(HorizontalOrVerticalLayoutGroup));
    }
}
