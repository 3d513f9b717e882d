/*
 * Replaces the TextMeshPro inspector for TText with a short form: text, font, colour, size and
 * alignment, then a "Toggle Settings" foldout, with the full TextMeshPro panel only inside a
 * second foldout. Changes made in the short form are pushed through ThemeMeta.ApplyTheme. Font
 * materials are collapsed on enable, on header draw and after each theme application, so their
 * inspectors stay folded.
 */
using System.Reflection;
using TMPro.EditorUtilities;
using UnityEditor;
using UnityEditorInternal;

namespace LorneRen
{
	[CustomEditor(typeof(TText))]
	public class TTextEditor : TMP_EditorPanelUI
	{
		protected TText TText => (TText)target;

#nullable disable // unity messages are just created at runtime
		private SerializedProperty _fontProp;
		private SerializedProperty _textColorProp;
		private SerializedProperty _toggleProp;
		private SerializedProperty _textOnColorProp;
		private MethodInfo _drawAlignmentMethod;

		private bool _showToggleSettings = false;
		private bool _showTMPSettings = false;
#nullable restore

		protected override void OnHeaderGUI()
		{
			base.OnHeaderGUI();
			CollapseAllMaterials();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_fontProp = serializedObject.FindProperty( "_font" );
			_textColorProp = serializedObject.FindProperty( "_textColor" );
			_toggleProp = serializedObject.FindProperty( "_toggle" );
			_textOnColorProp = serializedObject.FindProperty( "_textOnColor" );
			// DrawAlignment is a non-public instance method two levels up the class hierarchy, so
			// it is looked up by reflection once here and then invoked on every inspector draw.
			_drawAlignmentMethod = GetType().BaseType.BaseType.GetMethod( "DrawAlignment", BindingFlags.Instance | BindingFlags.NonPublic );
			CollapseAllMaterials();
		}

		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			EditorGUILayout.PropertyField( m_TextProp );
			EditorGUILayout.PropertyField( _fontProp );
			EditorGUILayout.PropertyField( _textColorProp );
			EditorGUILayout.PropertyField( m_FontSizeProp );
			_drawAlignmentMethod.Invoke( this, new object[0] );

			EditorGUILayout.Space();
			_showToggleSettings = EditorGUILayout.Foldout( _showToggleSettings, "Toggle Settings", true );
			if (_showToggleSettings)
			{
				EditorGUILayout.PropertyField( _toggleProp );
				EditorGUILayout.PropertyField( _textOnColorProp );
			}

			// The theme is re-applied only on frames where the short form changed a property, and
			// before the TextMeshPro foldout is drawn.
			if ( serializedObject.ApplyModifiedProperties() )
			{
				ThemeMeta.ApplyTheme( TText );
				CollapseAllMaterials();
			}

			EditorGUILayout.Space();
			_showTMPSettings = EditorGUILayout.Foldout( _showTMPSettings, "TextMeshPro Settings", true );
			if (_showTMPSettings)
			{
				base.OnInspectorGUI();
			}
		}

		private void CollapseAllMaterials()
		{
			// Materials are collapsed only while the component is active and enabled.
			if ( TText.isActiveAndEnabled )
			foreach ( var mat in TText.fontSharedMaterials )
			{
				InternalEditorUtility.SetIsInspectorExpanded( mat, false );
			}
		}
	}
}
