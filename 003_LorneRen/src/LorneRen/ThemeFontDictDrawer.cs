/*
 * Draws a ThemeFonts.Dict in the inspector as a slot list keyed by the theme's font slots, where
 * each entry is a ThemeFontItem asset reference that defaults to null.
 */
using UnityEditor;
using UnityEngine;

namespace LorneRen
{
	[CustomPropertyDrawer(typeof(ThemeFonts.Dict))]
	public class ThemeFontDictDrawer : SlotListDrawer<ThemeFontItem>
	{
		protected override ThemeFontItem DefaultValue => null;
		protected override System.Collections.Generic.IEnumerable<(int value, string name)> Slots
			=> ThemeDefinition.FontSlots;

		protected override ThemeFontItem GetValue(SerializedProperty property)
			=> property.objectReferenceValue as ThemeFontItem;
		protected override void SetValue(SerializedProperty property,
			ThemeFontItem value)
			=> property.objectReferenceValue = value;

		/// <summary>
		/// Passing false for allowSceneObjects limits the picker to assets.
		/// </summary>
		protected override ThemeFontItem ValueField(Rect position, ThemeFontItem value)
			=> (ThemeFontItem)EditorGUI.ObjectField(position, value, typeof(ThemeFontItem), false);
	}
}
