/*
 * Draws ThemeColor fields in the Unity inspector by reusing the slotted-item drawer with the
 * theme's color slots and an unknown-color label, then splits the value area so the color field
 * sits on the left half and an alpha slider on the right.
 */
using UnityEditor;
using UnityEngine;

namespace LorneRen
{
	[CustomPropertyDrawer(typeof(ThemeColor))]
	public class ThemeColorDrawer : SlottedItemDrawer
	{
		protected override System.Collections.Generic.IEnumerable<(int value, string name)> Slots
			=> ThemeDefinition.ColorSlots;
		protected override string UnknownLabel => "<unknown color>";

		private const float HalfPadding = 5.0f;

		protected override void ValueField(Rect position, SerializedProperty property)
		{
			// ColorField uses 50% width by default
			position.width = position.width / 2.0f - HalfPadding;
			base.ValueField(position, property);
		}

		protected override void ExtraFields(Rect position,
			SerializedProperty property)
		{
			/* Alpha slider */
			float half = position.width / 2.0f;
			// For a 200-wide rect the slider starts at x+105 and is 95 wide, leaving a 10-unit gap
			// after the 95-wide color field.
			position.x += half + HalfPadding;
			position.width = half - HalfPadding;
			var alphaProp = property.FindPropertyRelative("_alpha");
			// The slider clamps alpha to 0–1 and writes it back to the serialized property.
			alphaProp.floatValue = EditorGUI.Slider(position,
				alphaProp.floatValue, 0.0f, 1.0f);
		}
	}
}
