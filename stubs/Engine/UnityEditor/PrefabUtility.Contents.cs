// Stand-in for UnityEditor.PrefabUtility's prefab assets: copies of a hierarchy, outside every scene, held by path in AssetDatabase.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static partial class PrefabUtility
    {
        /// <summary>A copy of the prefab asset at the path, outside every scene, to edit and save back.</summary>
        public static GameObject LoadPrefabContents(string assetPath)
        {
            var prefab = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
            if (prefab == null) throw new ArgumentException("Path does not correspond to a Prefab: " + assetPath);
            return Copy(prefab, prefab.name);
        }

        /// <summary>Makes a copy of the hierarchy the prefab asset at the path, in place of any asset there.</summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            var asset = Copy(instanceRoot, Path.GetFileNameWithoutExtension(assetPath));
            AssetDatabase.CreateAsset(asset, assetPath);
            return asset;
        }

        public static void UnloadPrefabContents(GameObject contents) => Object.DestroyImmediate(contents);

        internal static GameObject Copy(GameObject original, string name)
        {
            var copy = Object.Instantiate(original);
            copy.name = name;
            SceneManager.MakeAsset(copy);
            return copy;
        }
    }
}
