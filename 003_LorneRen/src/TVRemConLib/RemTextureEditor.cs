/*
 * Uses the shared cache-directory inspector for RemTexture, with Texture2D data.
 */
using UnityEditor;
using UnityEngine;

namespace TVRemConLib
{
	[CustomEditor(typeof(RemTexture))]
	public class RemTextureEditor : RemConEditor<RemTexture, Texture2D>
	{
	}
}
