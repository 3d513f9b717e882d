/*
 * Layout helpers that split an editor control rectangle into side-by-side parts. Also holds
 * wrappers that edit serialized objects and prefab assets with the needed update, save and unload
 * steps around the work.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VelveRia
{
	public static class EditorUtils
	{
		public const float HalfSplitSpacing = 5f;
		
		public static (Rect left, Rect right) SplitPosition(float leftRatio = 0.5f)
		{
			// Each call reserves a new single-line layout row.
			var position = EditorGUILayout.GetControlRect();
			return SplitPosition(position, leftRatio);
		}

		public static (Rect left, Rect mid, Rect right) SplitPositionMid(float midRatio = 1f / 3)
		{
			// Both outer parts get the same share. With midRatio 1/3, rightRatio is 1/3, which
			// goes to the left part; the middle then takes (1/3) / (2/3) = 0.5 of the remainder.
			var rightRatio = (1 - midRatio) / 2;
			var (left, remainsInner) = SplitPosition(rightRatio);
			var remainingSplit = midRatio / (1 - rightRatio);
			var (mid, right) = SplitPosition(remainsInner, remainingSplit);
			return (left, mid, right);
		}

		public static (Rect left, Rect right) SplitPosition(Rect position, float leftRatio = 0.5f)
		{
			// Each side loses HalfSplitSpacing. For width 100 at ratio 0.4, left is 35 wide, and
			// right is 55 wide starting at x + 45, leaving a 10-pixel gap.
			var leftWidth = position.width * Mathf.Clamp01(leftRatio);
			var rightWidth = position.width * Mathf.Clamp01(1 - leftRatio);
			var leftPosition = new Rect(position);
			var rightPosition = new Rect(position);
			leftPosition.width = leftWidth - HalfSplitSpacing;
			rightPosition.width = rightWidth - HalfSplitSpacing;
			rightPosition.x = position.x + leftWidth + HalfSplitSpacing;
			
			return (leftPosition, rightPosition);
		}

		/// <summary>
		/// Handles calling CreateEditor and ApplyModifiedProperties automatically
		/// </summary>
		public static void UsingEditor<T>(Object target, Action<T> action) where T : Editor
		{
			// The cast throws if the created editor is not a T. Changes made in action are written
			// back only after it returns.
			var editor = (T)Editor.CreateEditor(target);
			editor.serializedObject.Update();
			action(editor);
			editor.serializedObject.ApplyModifiedProperties();
		}

		public static void PrefabField(SerializedProperty prop) => PrefabField(prop, typeof(GameObject));
		public static void PrefabField(SerializedProperty prop, Type type)
		{
			prop.objectReferenceValue = EditorGUILayout.ObjectField(prop.displayName, prop.objectReferenceValue, type, false);
		}
	}

	/// <summary>
	/// Meant for a using block: the prefab contents load on construction, and Dispose saves them to
	/// the same asset path and then unloads them.
	/// </summary>
	public class EditPrefab : IDisposable
	{
		public readonly GameObject Prefab;
		private readonly string _assetPath;

		public EditPrefab(GameObject prefabReference) : this(AssetDatabase.GetAssetPath(prefabReference)) { }
		
		public EditPrefab(string assetPath)
		{
			_assetPath = assetPath;
			Prefab = PrefabUtility.LoadPrefabContents(assetPath);
		}

		public void Dispose()
		{
			PrefabUtility.SaveAsPrefabAsset(Prefab, _assetPath);
			PrefabUtility.UnloadPrefabContents(Prefab);
		}
	}
}
