/*
 * ResponsiveRectTransform gets a plain default editor. ResponsiveVerticalLayoutGroup keeps the
 * standard layout-group inspector, with its setting group drawn below it under a note.
 */
using UnityEditor;
using UnityEditor.UI;
using UnityEngine;

namespace VelviNix
{
	[CustomEditor(typeof(ResponsiveRectTransform))]
	public class ResponsiveRectTransformEditor : Editor
	{
	}

	[CustomEditor(typeof(ResponsiveVerticalLayoutGroup))]
	public class ResponsiveVerticalLayoutGroupEditor : HorizontalOrVerticalLayoutGroupEditor
	{
		protected SerializedProperty _settingGroupProp;

		protected override void OnEnable()
		{
			base.OnEnable();
			_settingGroupProp = serializedObject.FindProperty( "_settingGroup" );
		}

		public override void OnInspectorGUI()
		{
			base.OnInspectorGUI();
			EditorGUILayout.HelpBox( "Settings above may be overriden by the settings below.", MessageType.Info );
			
			// The setting group gets its own Update and Apply pair after the base inspector has
			// drawn its section.
			serializedObject.Update();
			EditorGUILayout.PropertyField( _settingGroupProp );
			serializedObject.ApplyModifiedProperties();
		}
	}
}
