/*
 * Inspector that draws every serialized field except the script reference and applies edits after
 * drawing.
 */
using UnityEditor;

namespace VelveRia
{
	public class ScriptlessEditor : Editor
	{
		private static readonly string[] Exclude = { "m_Script" };

		public override void OnInspectorGUI()
		{
			serializedObject.Update();
			DrawPropertiesExcluding(serializedObject, Exclude);
			serializedObject.ApplyModifiedProperties();
		}
	}
}
