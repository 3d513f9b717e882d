// Stand-in for UnityEditor.Undo: the recorded operations are done at once, with no undo history.
using UnityEngine;

namespace UnityEditor
{
    public static class Undo
    {
        public static void DestroyObjectImmediate(Object objectToUndo) => Object.DestroyImmediate(objectToUndo);
    }
}
