// Stand-in for UnityEditorInternal.InternalEditorUtility: whether an object's inspector is shown expanded.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditorInternal
{
    /// <summary>
    /// Expansion state is kept in memory only; an object never set reads as expanded.
    /// </summary>
    public static class InternalEditorUtility
    {
        private static readonly Dictionary<Object, bool> Expanded = new Dictionary<Object, bool>();

        public static bool GetIsInspectorExpanded(Object obj) => !Expanded.TryGetValue(obj, out var expanded) || expanded;

        public static void SetIsInspectorExpanded(Object obj, bool isExpanded)
        {
            if (obj != null) Expanded[obj] = isExpanded;
        }
    }
}
