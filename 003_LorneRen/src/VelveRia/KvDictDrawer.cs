/*
 * Base drawer for serialized key-value lists, stored as an _items array of _key/_value elements.
 * OnGUI draws a foldout or a plain label, then passes the array and one property per element to
 * the subclass's DrawPairs, indented one level. Static helpers read those fields and refill the
 * array from a Dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace VelveRia
{
	public abstract class KvDictDrawer : PropertyDrawer
	{
		/// <summary>
		/// The open state lives on the drawer instance, not in the serialized data.
		/// </summary>
		private bool _show;
		protected abstract void DrawPairs(SerializedProperty items, List<SerializedProperty> pairs);
		
		protected virtual bool Foldout => true;

		public static (SerializedProperty items, List<SerializedProperty> pairs) Deconstruct(SerializedProperty kvDictProp)
		{
			var items = ItemsProp(kvDictProp);
			List<SerializedProperty> pairs = new();
			for (var i = 0; i < items.arraySize; i++)
			{
				pairs.Add(items.GetArrayElementAtIndex(i));
			}

			return (items, pairs);
		}

		/// <summary>
		/// These strings must match the serialized field names; on a mismatch FindPropertyRelative
		/// returns null.
		/// </summary>
		public static SerializedProperty ItemsProp(SerializedProperty kvDictProp) => kvDictProp.FindPropertyRelative("_items");
		public static SerializedProperty KeyProp(SerializedProperty pairProp) => pairProp.FindPropertyRelative("_key");
		public static SerializedProperty ValueProp(SerializedProperty pairProp) => pairProp.FindPropertyRelative("_value");
		
		public static (SerializedProperty key, SerializedProperty value) SplitPair(SerializedProperty pairProp) => (KeyProp(pairProp), ValueProp(pairProp));
		
		public static void SetFromDict<TValue>(SerializedProperty kvDictProp, Dictionary<int, TValue> dict, Action<SerializedProperty, TValue> valueSet)
		{
			SetFromDict(kvDictProp, dict, (prop, key) => prop.intValue = key, valueSet);
		}
		
		public static void SetFromDict<TKey, TValue>(SerializedProperty kvDictProp, Dictionary<TKey, TValue> dict, Action<SerializedProperty, TKey> keySet, Action<SerializedProperty, TValue> valueSet)
		{
			var items = ItemsProp(kvDictProp);
			// The array is cleared first, so entries not in dict are removed. Elements are
			// appended in the dictionary's enumeration order.
			items.arraySize = 0;
			foreach (var (key, value) in dict)
			{
				items.InsertArrayElementAtIndex(items.arraySize);
				var (keyProp, valueProp) = SplitPair(items.GetArrayElementAtIndex(items.arraySize - 1));
				keySet(keyProp, key);
				valueSet(valueProp, value);
			}
		}

		public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
		{
			if (Foldout)
			{
				_show = EditorGUI.Foldout(position, _show, label, true);
				if (!_show) return;
			}
			else
			{
				EditorGUI.LabelField(position, label);
			}

			var (items, pairs) = Deconstruct(property);
			// The indent level is restored after DrawPairs, so fields drawn after this one keep
			// their indentation.
			EditorGUI.indentLevel++;
			DrawPairs(items, pairs);
			EditorGUI.indentLevel--;
		}
	}
}
