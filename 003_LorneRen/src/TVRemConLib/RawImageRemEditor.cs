/*
 * Draws the RawImageRem inspector from chosen serialized fields: texture, colour, material and
 * raycast target, plus the load and error indicators. In play mode it adds a row where the
 * last-URL field takes 90% of the width and a Get button takes the rest. The button calls
 * GetTexture on the target with the URL as it is currently stored.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TVRemConLib
{
	[CustomEditor(typeof(RawImageRem))]
	public class RawImageRemEditor : Editor
	{
		protected SerializedProperty _textureProp;
		protected SerializedProperty _colorProp;
		protected SerializedProperty _materialProp;
		protected SerializedProperty _raycastTargetProp;
		protected SerializedProperty _loadIndicatorProp;
		protected SerializedProperty _errorIndicatorProp;
		protected SerializedProperty _lastUrlProp;

		protected virtual void OnEnable()
		{
			// The m_ names are the fields inherited from the UI graphic types, read directly so
			// those base settings appear next to the added indicator fields.
			_textureProp = serializedObject.FindProperty( "m_Texture" );
			_colorProp = serializedObject.FindProperty( "m_Color" );
			_materialProp = serializedObject.FindProperty( "m_Material" );
			_raycastTargetProp = serializedObject.FindProperty( "m_RaycastTarget" );
			_loadIndicatorProp = serializedObject.FindProperty( "_loadIndicator" );
			_errorIndicatorProp = serializedObject.FindProperty( "_errorIndicator" );
			_lastUrlProp = serializedObject.FindProperty( "_lastUrl" );
		}

		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			EditorGUILayout.PropertyField( _textureProp );
			EditorGUILayout.PropertyField( _colorProp );
			EditorGUILayout.PropertyField( _materialProp );
			EditorGUILayout.PropertyField( _raycastTargetProp );
			EditorGUILayout.PropertyField( _loadIndicatorProp );
			EditorGUILayout.PropertyField( _errorIndicatorProp );

			if (Application.isPlaying)
			{
				EditorGUILayout.Space();
				// SplitPosition with 0.9 divides one row so that the URL field gets nine tenths of
				// it and the button gets the remaining tenth.
				var (posUrl, posGet) = VelveRia.EditorUtils.SplitPosition( 0.9f );
				EditorGUI.PropertyField( posUrl, _lastUrlProp );
				if (GUI.Button(posGet, "Get"))
				{
					((RawImageRem) target).GetTexture( _lastUrlProp.stringValue );
				}
			}

			serializedObject.ApplyModifiedProperties();
		}
	}
}
