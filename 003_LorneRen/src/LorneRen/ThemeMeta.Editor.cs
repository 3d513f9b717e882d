using VelveRia;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorneRen
{
	[CustomEditor(typeof(ThemeMeta))]
	public class ThemeMetaEditor :
#nullable disable // unity messages are just created at runtime
		Editor
#nullable restore
	{
		/// <summary>
		/// Writes the selected theme through a serialized editor, then applies it to the themed
		/// objects.
		/// </summary>
		public static void SetTheme( Theme theme )
		{
			EditorUtils.UsingEditor<ThemeMetaEditor>( ThemeMeta.Instance, editor => editor._themeProp.objectReferenceValue = theme );
			ThemeMeta.ApplyTheme();
		}

		public static Theme GetTheme()
		{
			Theme theme = null;
			// The theme is read through the editor's serialized property, not from a field on
			// ThemeMeta.
			EditorUtils.UsingEditor<ThemeMetaEditor>( ThemeMeta.Instance, editor => theme = editor._themeProp.objectReferenceValue as Theme );
			return theme;
		}

		public static bool TryGetThemeComponent<T>( out T component ) where T : Component
		{
			component = null;
			Theme theme = null;
			// Any exception while reading the selected theme is swallowed, so the method just
			// returns false.
			try { theme = GetTheme(); } catch {  }
			return theme != null && theme.TryGetComponent( out component );
		}

		/// <summary>
		/// Apply the current theme to all themed objects in the given scene.
		/// This will load the scene if it is not already loaded, then save and close it so that changes aren't reverted,
		/// and so that the editor's state isn't changed (which would have badly annoyed undo otherwise).
		/// </summary>
		public static void ApplyTheme( string scenePath )
		{
			// An unloaded scene gives an invalid handle here, which is why it is reopened
			// additively below.
			Scene scene = SceneManager.GetSceneByPath( scenePath );
			var originallyLoaded = scene.isLoaded;
			if (!originallyLoaded)
				scene = EditorSceneManager.OpenScene( scenePath, OpenSceneMode.Additive );
			ThemeMeta.ApplyTheme( scene );
			// Saving before closing keeps the themed changes; the close passes true, so the scene
			// is removed, not just unloaded.
			EditorSceneManager.SaveScene( scene );
			if ( !originallyLoaded )
				EditorSceneManager.CloseScene( scene, true );
		}

#nullable disable // unity messages are just created at runtime
		protected SerializedProperty _themeProp;
		protected Editor _definitionEditor;

		protected virtual void OnEnable()
		{
			_themeProp = serializedObject.FindProperty( "_theme" );
		}

		/// <summary>
		/// Creates or reuses the cached editor of target; false when there is no target.
		/// </summary>
		private static bool TryCreateEditor( ref Editor editor, Object target )
		{
			if (target == null)
				return false;
			CreateCachedEditor( target, null, ref editor );
			return editor != null;
		}

		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			EditorGUILayout.Space();
			// The nested definition editor is kept and reused between repaints through the ref
			// field.
			if (!TryCreateEditor( ref _definitionEditor, ThemeDefinition.Instance ))
			{
				EditorGUILayout.HelpBox( "No theme definition found.\nMake sure the instance exists, and is referenced in the scene.", MessageType.Error );
			}
			else
			{
				EditorGUILayout.LabelField( "Theme definition" );
				EditorGUI.indentLevel++;
				_definitionEditor.OnInspectorGUI();
				EditorGUI.indentLevel--;
			}

			EditorGUILayout.Space();
			EditorGUILayout.PropertyField( _themeProp );

			serializedObject.ApplyModifiedProperties();
		}
#nullable restore
	}
}
