using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using VelveRia;

namespace LorneRen
{
	/// <summary>
	/// Draws a slot-keyed KvDict as one row per slot of Slots; choosing a value for a slot that has
	/// no pair yet adds one with that slot's id.
	/// </summary>
	public abstract class SlotListDrawer<T> : KvDictDrawer
	{
		protected abstract T DefaultValue { get; }
		protected abstract IEnumerable<(int value, string name)> Slots { get; }

		protected abstract T GetValue(SerializedProperty property);
		protected abstract void SetValue(SerializedProperty property, T value);
		protected abstract T ValueField(Rect position, T value);

		protected override void DrawPairs(SerializedProperty items, List<SerializedProperty> pairs)
		{
			foreach (var (id, name) in Slots)
			{
				var pair = pairs.FirstOrDefault(p => KeyProp(p).intValue == id);
				var value = pair != null ? GetValue(ValueProp(pair)) : DefaultValue;
				var chosen = ValueField(EditorGUI.PrefixLabel(EditorGUILayout.GetControlRect(), new GUIContent(name)), value);
				if (Equals(chosen, value)) continue;
				if (pair == null)
				{
					items.InsertArrayElementAtIndex(items.arraySize);
					pair = items.GetArrayElementAtIndex(items.arraySize - 1);
					KeyProp(pair).intValue = id;
				}

				SetValue(ValueProp(pair), chosen);
			}
		}
	}
}
