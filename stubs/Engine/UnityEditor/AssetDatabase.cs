// Stand-in for UnityEditor.AssetDatabase: assets held in memory by path.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static void CreateAsset(Object asset, string path) => Assets[path] = asset;

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object =>
            Assets.TryGetValue(assetPath, out var asset) ? asset as T : null;

        /// <summary>The path of the asset, or of the prefab asset a GameObject or Component belongs to; "" for anything else.</summary>
        public static string GetAssetPath(Object assetObject)
        {
            var go = assetObject is Component c ? c.gameObject : assetObject as GameObject;
            var asset = go != null ? go.transform.root.gameObject : assetObject;
            return Assets.FirstOrDefault(a => a.Value != null && a.Value == asset).Key ?? "";
        }

        public static bool Contains(Object obj) => GetAssetPath(obj) != "";

        internal static bool InScene(Object obj) => (obj is GameObject || obj is Component) && !Contains(obj);
    }
}
