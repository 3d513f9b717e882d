/*
 * Lazily yields each element of a serialized array, reading arraySize on every step.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace VelveRia
{
	public static class SerializedPropertyExtensions
	{
		public static IEnumerable<SerializedProperty> EnumerateArray(this SerializedProperty array)
		{
			for (var i = 0; i < array.arraySize; i++)
			{
				yield return array.GetArrayElementAtIndex(i);
			}
		}
	}
}
