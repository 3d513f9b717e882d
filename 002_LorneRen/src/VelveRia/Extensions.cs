using System;
using UnityEngine;

namespace VelveRia
{
    public static class NullUtils
    {
        /// <summary>
        /// Computes the value once; null in cache means not computed yet.
        /// </summary>
        public static T Cached<T>(ref T? cache, Func<T> create) where T : struct => cache ??= create();

        /// <summary>
        /// The component of type T on the same GameObject, looked up while cache is null.
        /// </summary>
        public static T Cached<T>(this Component self, ref T cache) where T : Component
            => cache != null ? cache : cache = self.GetComponent<T>();
    }

    public static class TransformExtensions
    {
        /// <summary>
        /// A copy of original under this parent, keeping original's local position, rotation and scale.
        /// </summary>
        public static T Instantiate<T>(this Transform parent, T original) where T : UnityEngine.Object
            => UnityEngine.Object.Instantiate(original, parent, false);
    }
}
