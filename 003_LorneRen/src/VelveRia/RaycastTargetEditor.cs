/*
 * Inspector for RaycastTarget that shows only the raycast settings from Unity's Graphic editor,
 * with the usual update and apply around them.
 */
using UnityEngine;
using UnityEditor;
using UnityEditor.UI;

namespace VelveRia
{
	[CustomEditor(typeof(RaycastTarget), false)]
	[CanEditMultipleObjects]
	public class RaycastTargetEditor : GraphicEditor
	{
		public override void OnInspectorGUI()
		{
			serializedObject.Update();
			RaycastControlsGUI();
			serializedObject.ApplyModifiedProperties();
		}
	}
}
