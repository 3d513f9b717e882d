/*
 * Shows a Theme's inspector only when a ThemeDefinition instance exists. It then either marks the
 * theme as current or offers a button that makes it current through ThemeMetaEditor.SetTheme.
 */
using UnityEditor;
using UnityEngine;

namespace LorneRen
{
	[CustomEditor(typeof(Theme), true)]
	public class ThemeEditor : VelveRia.ScriptlessEditor
	{
		public override void OnInspectorGUI()
		{
			if (ThemeDefinition.Instance == null)
			{
				EditorGUILayout.HelpBox("No theme definition found.\nMake sure the instance exists, and is referenced in the scene.", MessageType.Error);
				return;
			}

			base.OnInspectorGUI();

			if (ThemeMeta.IsSelectedTheme((Theme)target))
			{
				EditorGUILayout.HelpBox("This is the current theme.", MessageType.Info);
			}
			else if ( GUILayout.Button("Set this theme") )
			{
				ThemeMetaEditor.SetTheme( (Theme) target );
			}
		}
	}
}
