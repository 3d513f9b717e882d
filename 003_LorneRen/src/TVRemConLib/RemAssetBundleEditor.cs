/*
 * Uses the shared cache-directory inspector for RemAssetBundle, with AssetBundle data.
 */
using UnityEditor;
using UnityEngine;

namespace TVRemConLib
{
	[CustomEditor(typeof(RemAssetBundle))]
	public class RemAssetBundleEditor : RemConEditor<RemAssetBundle, AssetBundle>
	{
	}
}
