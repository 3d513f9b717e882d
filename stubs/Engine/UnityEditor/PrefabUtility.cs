// Stand-in for UnityEditor.PrefabUtility (the members part 002's runtime code calls; the editor stand-in may add the rest in its own part of this class).
using UnityEngine;

namespace UnityEditor
{
    public enum PrefabInstanceStatus { NotAPrefab, Connected, Disconnected, MissingAsset }

    public static partial class PrefabUtility
    {
        /// <summary>Objects made here are not prefab instances.</summary>
        public static PrefabInstanceStatus GetPrefabInstanceStatus(Object componentOrGameObject) => PrefabInstanceStatus.NotAPrefab;

        /// <summary>Overrides live in the objects themselves here: there is nothing further to record.</summary>
        public static void RecordPrefabInstancePropertyModifications(Object targetObject) { }
    }
}
