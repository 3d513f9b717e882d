/*
 * Inspector drawer for integer-keyed dictionaries. Each row shows only the value and a Delete
 * button, and an Add button appends a row whose key is assigned automatically.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Serialization;
using UnityEditor;
using UnityEngine;

namespace VelveRia
{
	[CustomPropertyDrawer(typeof(AutoIntKvDictAttribute))]
	public class AutoIntKvDictDrawer : KvDictDrawer
	{
		public static SerializedProperty AddItem(SerializedProperty items)
		{
			var index = items.arraySize;
			// The keys are read before the insert, so the new element's own key is not passed to
			// LogicUtils.FirstUnusedId.
			var newId = LogicUtils.FirstUnusedId(items.EnumerateArray().Select(KeyProp).Select(p => p.intValue));
			items.InsertArrayElementAtIndex(index);
			var pair = items.GetArrayElementAtIndex(index);
			KeyProp(pair).intValue = newId;
			return pair;
		}

		protected virtual bool DrawValue(SerializedProperty value)
		{
			var (posValue, posDelete) = EditorUtils.SplitPosition(0.8f);
			EditorGUI.PropertyField(posValue, value, new GUIContent());
			return GUI.Button(posDelete, "Delete");
		}

		protected override void DrawPairs(SerializedProperty items, List<SerializedProperty> pairs)
		{
			// At most one row is removed per draw: the last one whose button was pressed. The
			// removal waits until after the loop, so indices stay valid while the rows are drawn.
			var removeItem = -1;
			foreach (var (pair, i) in pairs.Select((pair, i) => (pair, i)))
			{
				var value = ValueProp(pair);
				var remove = DrawValue(value);
				if (remove)
				{
					removeItem = i;
				}
			}

			if (removeItem >= 0)
			{
				items.DeleteArrayElementAtIndex(removeItem);
			}

			if (!GUILayout.Button("Add item")) return;

			AddItem(items);
		}
	}
}
