using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelveRia
{
    public static class StringUtils
    {
        /// <summary>
        /// Empty also counts as missing, so "" with fallback "x" gives "x".
        /// </summary>
        public static string Fallback(this string value, string fallback) => string.IsNullOrEmpty(value) ? fallback : value;

        /// <summary>
        /// No space follows the comma, so 1, 2, 3 give "1,2,3".
        /// </summary>
        public static string Join<T>(this IEnumerable<T> values) => string.Join(",", values);
    }

    public static class CollectionUtils
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            // Runs at once over every item, unlike a deferred LINQ query.
            foreach (T item in items)
                action(item);
        }
    }

    public static class RendererUtils
    {
        /// <summary>
        /// Replaces one material slot; the whole array is written back, since the getter returns a copy.
        /// </summary>
        public static void SetSharedMaterials(this Renderer renderer, Material material, int index)
        {
            Material[] materials = renderer.sharedMaterials;
            materials[index] = material;
            renderer.sharedMaterials = materials;
        }
    }
}
