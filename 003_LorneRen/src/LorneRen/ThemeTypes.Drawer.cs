/*
 * Binds the theme's slot-based property types to the shared slot drawers, and pairs each type with
 * its slot list from ThemeDefinition. Single references (ThemeFont, ThemeOldFont, ThemeSprite) go
 * through SlottedItemDrawer, which receives a slot list and a label for unknown values. The
 * old-font and sprite dictionaries go through SlotListDrawer, which also receives a default value
 * and how to read, write and edit one element as an object reference field.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace LorneRen
{
	[CustomPropertyDrawer(typeof(ThemeFont))]
	public class ThemeFontDrawer : SlottedItemDrawer
	{
		/// <summary>
		/// ThemeFont uses FontSlots, while ThemeOldFont and the old-font dictionary share
		/// OldFontSlots.
		/// </summary>
		protected override IEnumerable<(int value, string name)> Slots => ThemeDefinition.FontSlots;

		protected override string UnknownLabel => "<unknown TMP font>";
	}

	[CustomPropertyDrawer(typeof(ThemeOldFonts.Dict))]
	public class ThemeOldFontDictDrawer : SlotListDrawer<Font>
	{
		protected override IEnumerable<(int value, string name)> Slots => ThemeDefinition.OldFontSlots;

		protected override Font DefaultValue => null;

		protected override Font GetValue( SerializedProperty property ) => property.objectReferenceValue as Font;

		protected override void SetValue( SerializedProperty property, Font value ) => property.objectReferenceValue = value;

		/// <summary>
		/// The false argument to EditorGUI.ObjectField disallows scene objects, so only font assets
		/// can be picked; the sprite field below works the same way.
		/// </summary>
		protected override Font ValueField( Rect position, Font value ) => EditorGUI.ObjectField( position, value, typeof( Font ), false ) as Font;
	}

	[CustomPropertyDrawer(typeof(ThemeOldFont))]
	public class ThemeOldFontDrawer : SlottedItemDrawer
	{
		protected override IEnumerable<(int value, string name)> Slots => ThemeDefinition.OldFontSlots;

		protected override string UnknownLabel => "<unknown font>";
	}
	
	[CustomPropertyDrawer(typeof(ThemeSprites.Dict))]
	public class ThemeSpriteDictDrawer : SlotListDrawer<Sprite>
	{
		protected override IEnumerable<(int value, string name)> Slots => ThemeDefinition.SpriteSlots;

		protected override Sprite DefaultValue => null;

		protected override Sprite GetValue( SerializedProperty property ) => property.objectReferenceValue as Sprite;

		protected override void SetValue( SerializedProperty property, Sprite value ) => property.objectReferenceValue = value;

		protected override Sprite ValueField( Rect position, Sprite value ) => EditorGUI.ObjectField( position, value, typeof( Sprite ), false ) as Sprite;
	}
	
	[CustomPropertyDrawer(typeof(ThemeSprite))]
	public class ThemeSpriteDrawer : SlottedItemDrawer
	{
		protected override IEnumerable<(int value, string name)> Slots => ThemeDefinition.SpriteSlots;

		protected override string UnknownLabel => "<unknown sprite>";
	}
}
