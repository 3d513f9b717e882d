/*
 * Draws a field marked with SettingGroupAttribute as collapsible blocks: Default, one block per
 * DeviceInfo.AspectRatioType value, then IPhoneX and IPad. Each header shows a state mark and the
 * block's name. An expanded non-default block shows an Enabled toggle and one row per setting,
 * each with its own toggle and value. When drawing applies a change, a target that is an
 * IResponsiveComponent refreshes its responsive settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VelviNix
{
	[CustomPropertyDrawer(typeof(SettingGroupAttribute))]
	public class SettingGroupPropertyDrawer : PropertyDrawer
	{
		/// <summary>
		/// Fold state is keyed by property path; a path not yet seen starts collapsed.
		/// </summary>
		private readonly Dictionary<string, bool> _foldouts = new Dictionary<string, bool>();
				
		public override void OnGUI( Rect position, SerializedProperty property, GUIContent label )
		{
			DrawSettings( property );
			if (property.serializedObject.ApplyModifiedProperties())
			{
				var targetComp = property.serializedObject.targetObject as IResponsiveComponent;
				targetComp?.UpdateResponsiveSettings();
			}
		}

		private void DrawSettings( SerializedProperty property )
		{
			DrawSetting( property.FindPropertyRelative( "Default" ), true );

			EditorGUILayout.Space();
			GUILayout.Label( "Aspect ratio settings", EditorStyles.boldLabel );
			var propAspectRatios = property.FindPropertyRelative( "AspectRatios" );
			foreach (DeviceInfo.AspectRatioType arType in Enum.GetValues( typeof(DeviceInfo.AspectRatioType) ))
			{
				// The array is grown on demand so each enum value has an element at its own index.
				// For example, with two stored elements, the enum value cast to 2 causes an insert
				// at index 2 before that block is drawn.
				if (arType >= (DeviceInfo.AspectRatioType)propAspectRatios.arraySize)
					propAspectRatios.InsertArrayElementAtIndex( (int)arType );
				DrawSetting( propAspectRatios.GetArrayElementAtIndex( (int)arType ), false, arType.ToString() );
			}

			EditorGUILayout.Space();
			GUILayout.Label( "Device settings", EditorStyles.boldLabel );
			DrawSetting( property.FindPropertyRelative( "IPhoneX" ), false );
			DrawSetting( property.FindPropertyRelative( "IPad" ), false );
		}


		private void DrawSetting( SerializedProperty property, bool isDefault, string name = null )
		{
			var propEnabled = property.FindPropertyRelative("Enabled");
			var settingProps = new List<SettingValue>();
			var path = property.propertyPath;
			// A separate property at the same path is needed because the loop below advances
			// property itself, leaving it pointing past the block.
			var propThis = property.serializedObject.FindProperty(path);

			// Next(true) enters the block's first child, and Next(false) then steps across
			// siblings until the path no longer starts with the block's path. Every child except
			// Enabled becomes a SettingValue.
			if ( property.Next( true ) )
			{
				do
				{
					if (property.name == "Enabled")
						continue;

					settingProps.Add( new SettingValue( propThis.FindPropertyRelative( property.name ) ) );
				}
				while ( property.Next( false ) && property.propertyPath.StartsWith( path ) );
			}

			var isExpanded = _foldouts.TryGetValue( path, out var foldoutValue ) && foldoutValue;
			isExpanded = EditorGUILayout.BeginFoldoutHeaderGroup( isExpanded, $"[{CheckFor( propEnabled, settingProps, isDefault )}] {name ?? propThis.displayName}" );
			EditorGUILayout.EndFoldoutHeaderGroup();
			_foldouts[path] = isExpanded;
			
			if (!isExpanded)
				return;

			EditorGUI.indentLevel++;
			if ( !isDefault )
				EditorGUILayout.PropertyField( propEnabled );
			foreach( var setting in settingProps )
			{
				if (isDefault)
				{
					EditorGUILayout.PropertyField( setting.Value, new GUIContent( setting.Meta.displayName ) );
				}
				else
				{
					// The row's minimum height matches the value's height, so multi-line values
					// keep the toggle and field aligned.
					GUILayout.BeginHorizontal( GUILayout.MinHeight( EditorGUI.GetPropertyHeight( setting.Value ) ) );
					EditorGUILayout.PropertyField( setting.Enabled, new GUIContent( setting.Meta.displayName ), GUILayout.ExpandWidth( false ) );
					if ( setting.Enabled.boolValue )
						EditorGUILayout.PropertyField( setting.Value, GUIContent.none );
					GUILayout.EndHorizontal();
				}
			}
			EditorGUI.indentLevel--;
		}

		private struct SettingValue
		{
			public readonly SerializedProperty Meta;
			public readonly SerializedProperty Enabled;
			public readonly SerializedProperty Value;

			public SettingValue( SerializedProperty meta )
			{
				Meta = meta;
				Enabled = meta.FindPropertyRelative( "Enabled" );
				Value = meta.FindPropertyRelative( "Value" );
			}
		}

		private const string Enabled = "✓";
		private const string Redundant = "--";
		private const string Disabled = "✗";
		/// <summary>
		/// Default always gets ✓. Other blocks get ✗ when switched off, ✓ when at least one setting
		/// is enabled, and -- when switched on with no setting enabled.
		/// </summary>
		private static string CheckFor( SerializedProperty enabled, List<SettingValue> values, bool isDefault )
		{
			if (isDefault)
				return Enabled;
			if (!enabled.boolValue)
				return Disabled;
			
			if (values.Any( sp => sp.Enabled.boolValue ))
				return Enabled;
			return Redundant;
		}
	}
}
