/*
 * Gives ThemeDefinition the VelveRia.ScriptlessEditor inspector with no additions.
 */
using UnityEditor;
using UnityEngine;

namespace LorneRen
{
	[CustomEditor(typeof(ThemeDefinition))]
	public class ThemeDefinitionEditor : VelveRia.ScriptlessEditor
	{
	}
}
