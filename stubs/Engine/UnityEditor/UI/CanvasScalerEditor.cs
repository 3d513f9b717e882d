// Stand-in for UnityEditor.UI.CanvasScalerEditor: draws the CanvasScaler's serialized fields.
using UnityEngine.UI;

namespace UnityEditor.UI
{
    public class CanvasScalerEditor : Editor
    {
        protected virtual void OnEnable() { }

        public override void OnInspectorGUI() => DrawFieldsOf(typeof(CanvasScaler));
    }
}
