/*
 * Replaces the CanvasScaler inspector with just the setting-group field. On every draw it forces
 * the scale mode to ScaleWithScreenSize and the match mode to MatchWidthOrHeight, so those two
 * settings cannot be changed here.
 */
using UnityEditor;
using UnityEditor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace VelviNix
{
	[CustomEditor(typeof(ResponsiveCanvasScaler))]
	public class ResponsiveCanvasScalerEditor : CanvasScalerEditor
	{
		protected SerializedProperty _uiScaleModeProp;
		protected SerializedProperty _screenMatchModeProp;
		protected SerializedProperty _settingGroupProp;

		protected override void OnEnable()
		{
			base.OnEnable();
			_uiScaleModeProp = serializedObject.FindProperty( "m_UiScaleMode" );
			_screenMatchModeProp = serializedObject.FindProperty( "m_ScreenMatchMode" );
			_settingGroupProp = serializedObject.FindProperty( "_settingGroup" );
		}

		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			// Both values are written before ApplyModifiedProperties, so any other stored mode is
			// overwritten as soon as the inspector draws.
			_uiScaleModeProp.enumValueIndex = (int)CanvasScaler.ScaleMode.ScaleWithScreenSize;
			_screenMatchModeProp.enumValueIndex = (int)CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;

			EditorGUILayout.PropertyField( _settingGroupProp );

			serializedObject.ApplyModifiedProperties();
		}
	}
}
