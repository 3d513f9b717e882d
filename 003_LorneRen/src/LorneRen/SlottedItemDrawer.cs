using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace LorneRen
{
	/// <summary>
	/// Draws a theme slot reference as a choice among Slots, writing the chosen slot's id. An id
	/// that matches no slot shows UnknownLabel.
	/// </summary>
	public abstract class SlottedItemDrawer : PropertyDrawer
	{
		protected abstract IEnumerable<(int value, string name)> Slots { get; }
		protected abstract string UnknownLabel { get; }

		public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
		{
			position = EditorGUI.PrefixLabel(position, label);
			ValueField(position, property);
			ExtraFields(position, property);
		}

		protected virtual void ValueField(Rect position, SerializedProperty property)
		{
			var idProp = property.FindPropertyRelative("_id");
			var slots = Slots.ToList();
			var names = slots.Select(s => s.name).ToList();
			var index = slots.FindIndex(s => s.value == idProp.intValue);
			if (index < 0)
			{
				index = names.Count;
				names.Add(UnknownLabel);
			}

			index = EditorGUI.Popup(position, index, names.ToArray());
			if (index >= 0 && index < slots.Count)
				idProp.intValue = slots[index].value;
		}

		protected virtual void ExtraFields(Rect position, SerializedProperty property)
		{
		}
	}
}
