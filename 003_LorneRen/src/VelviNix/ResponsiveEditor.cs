/*
 * Inspector for Responsive, which keeps per-aspect-ratio override objects. On enable it makes sure
 * an inactive first child named "_responsive" exists, stores it in _overrideParent, and caches the
 * object's other components and its existing overrides keyed by width and height. The GUI lets the
 * user pick which of those components are override targets. It lists the overrides sorted by
 * aspect ratio with Read, Write and Delete buttons, and creates a new override child from an
 * entered size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelveRia;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VelviNix
{
	[CustomEditor(typeof(Responsive))]
	public class ResponsiveEditor : Editor
	{
		private const string Enabled = "✓", Disabled = "✗";
		private Responsive Target => (Responsive)target;
		private const string OverrideParentName = "_responsive";
		private SerializedProperty _targetsProp, _overrideParentProp, _lastAspectRatioProp, _lastOverrideProp;

		private Component[] _components;
		private static bool _targetsFold;

		private void OnEnable()
		{
			_targetsProp = serializedObject.FindProperty("_targets");
			_overrideParentProp = serializedObject.FindProperty("_overrideParent");
			_lastAspectRatioProp = serializedObject.FindProperty("_lastAspectRatio");
			_lastOverrideProp = serializedObject.FindProperty("_lastOverride");
			// Check if override parent exists
			Transform overrideParent = null;
			// If several children share the name, the last one found is used.
			foreach (Transform child in Target.transform)
			{
				if (child.name == OverrideParentName)
				{
					overrideParent = child;
				}
			}
			if (overrideParent == null)
			{
				overrideParent = new GameObject(OverrideParentName).transform;
				overrideParent.parent = Target.transform;
			}
			// Whether found or newly made, the parent is kept inactive and placed first among its
			// siblings.
			overrideParent.gameObject.SetActive(false);
			overrideParent.SetSiblingIndex(0);
			_overrideParentProp.objectReferenceValue = overrideParent;
			serializedObject.ApplyModifiedPropertiesWithoutUndo();
			
			// GetComponents includes Transform. The list is taken once per enable, so components
			// added later appear only after the editor is enabled again.
			_components = Target.transform.GetComponents<Component>().Where(c => c != Target).ToArray();

			// ToDictionary throws if two overrides report the same width and height.
			_overrides = Target.GetOverrides().ToDictionary(t => (t.width, t.height), t => t.value);
		}

		private int _newWidth, _newHeight;
		private Dictionary<(int width, int height), GameObject> _overrides;

		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			var changed = false;

			HashSet<Component> components = new();
			for (var i = 0; i < _targetsProp.arraySize; i++)
			{
				components.Add((Component)_targetsProp.GetArrayElementAtIndex(i).objectReferenceValue);
			}
			// A target removed from the GameObject leaves a null entry.
			components.RemoveWhere(c => c == null);

			var selectedCount = components.Count;

			// HashSet order is not defined, so which component's name is shown can vary.
			var selectedName = components.Any() ? components.First().GetType().Name : "None selected";
			_targetsFold =
				EditorGUILayout.Foldout(_targetsFold, $"Override targets ({selectedName}" + (selectedCount > 1 ? $" and {selectedCount-1} more" : "") + ")", true);
			if (_targetsFold)
			{
				EditorGUI.BeginChangeCheck();
				EditorGUI.indentLevel++;
				foreach (var component in _components.ToArray())
				{
					if (EditorGUILayout.ToggleLeft(component.GetType().Name, components.Contains(component)))
					{
						components.Add(component);
					}
					else
					{
						components.Remove(component);
					}
				}
				EditorGUI.indentLevel--;
				// The targets array is rewritten from the set, resized to its count, only when a
				// toggle changed.
				if (EditorGUI.EndChangeCheck())
				{
					changed = changed || components.Count > _targetsProp.arraySize;
					_targetsProp.arraySize = components.Count;
					foreach (var (i, t) in components.Enumerate())
					{
						_targetsProp.GetArrayElementAtIndex(i).objectReferenceValue = t;
					}
				}
			}
			EditorGUILayout.Space();
			EditorGUILayout.LabelField($"Override sources (current AR: {_lastAspectRatioProp.floatValue:0.00})", EditorStyles.boldLabel);

			// Rows are sorted by width / height ascending, so 4:3 (1.33) comes before 16:9 (1.78).
			foreach (var (ar, width, height, go) in _overrides.Select(o => ((float)o.Key.width / o.Key.height, o.Key.width, o.Key.height, o.Value)).OrderBy(o => o.Item1))
			{
				// A destroyed override compares equal to null and is skipped, although its key
				// stays in _overrides.
				if (go == null) continue;
				var (posLabel, posInnerRemains) = EditorUtils.SplitPosition(.4f);
				var (posAr, posAspect) = EditorUtils.SplitPosition(posInnerRemains, .2f);
				// The ratio labels are greyed out unless this object is the one stored in
				// _lastOverride.
				GUI.enabled = go == _lastOverrideProp.objectReferenceValue;
				EditorGUI.LabelField(posAr, $"[{(GUI.enabled ? Enabled : Disabled)}] {ar:0.00}");
				EditorGUI.LabelField(posAspect, $"({width}:{height})");
				GUI.enabled = true;

				// The left 40% of the row is split in thirds: Read and Write share the first
				// third, and Delete takes the rest.
				var (posButtons, posGoField) = EditorUtils.SplitPosition(posLabel, 1f / 3);
				var (posRead, posWrite) = EditorUtils.SplitPosition(posButtons, 1f / 2);
				if (GUI.Button(posRead, "Read"))
				{
					Target.ReadOverride(go);
				}
				if (GUI.Button(posWrite, "Write"))
				{
					Target.WriteOverride(go);
					changed = true;
				}
				if (GUI.Button(posGoField, "Delete"))
				{
					// The deletion goes through Undo, so it can be undone.
					Undo.DestroyObjectImmediate(go);
					changed = true;
				}
			}

			var (posNew, posSize) = EditorUtils.SplitPosition(0.4f);
			var (posButton, posSizeFields) = EditorUtils.SplitPosition(posSize, 0.3f);
			var (posInputWidth, posInputHeight) = EditorUtils.SplitPosition(posSizeFields);
			// Sizes are clamped to at least 1, so the ratio below never divides by zero.
			_newWidth = Math.Max(EditorGUI.IntField(posInputWidth, _newWidth), 1);
			_newHeight = Math.Max(EditorGUI.IntField(posInputHeight, _newHeight), 1);

			var (reducedWidth, reducedHeight) = FractionUtils.Reduce(_newWidth, _newHeight);
			EditorGUI.LabelField(posButton, $"=> {(float)reducedWidth / reducedHeight:0.00}  ({reducedWidth}:{reducedHeight})");

			if (GUI.Button(posNew, "Create New"))
			{
				var go = new GameObject($"{reducedWidth}:{reducedHeight}");
				go.SetActive(false);
				go.transform.parent = (Transform)_overrideParentProp.objectReferenceValue;
				foreach (var component in components)
				{
					// The check skips types that are already present, such as Transform, which
					// every GameObject has.
					if (go.GetComponent(component.GetType()) == null)
					{
						go.AddComponent(component.GetType());
					}
				}
				Target.WriteOverride(go);
				changed = true;

				// An existing entry with the same reduced size is replaced in the list.
				_overrides[(reducedWidth, reducedHeight)] = go;
			}

			serializedObject.ApplyModifiedProperties();
		}
	}
}
