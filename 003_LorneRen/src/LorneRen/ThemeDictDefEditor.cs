/*
 * Uses VelveRia.ScriptlessEditor for ThemeDictDef and every subclass of it.
 */
using UnityEditor;

namespace LorneRen
{
	[CustomEditor(typeof(ThemeDictDef), true)]
	public class ThemeDictDefEditor : VelveRia.ScriptlessEditor
	{
	}
}
