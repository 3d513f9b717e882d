// Stand-in for Unity.EditorCoroutines.Editor: coroutines stepped on EditorApplication.update (yield null, nested IEnumerator, AsyncOperation).
using System.Collections;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace Unity.EditorCoroutines.Editor
{
    public class EditorCoroutine
    {
        private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();

        internal EditorCoroutine(IEnumerator routine)
        {
            _routines.Push(routine);
            EditorApplication.update += Step;
        }

        internal void Stop() => EditorApplication.update -= Step;

        private void Step()
        {
            while (_routines.Count > 0)
            {
                var routine = _routines.Peek();
                if (routine.Current is AsyncOperation { isDone: false }) return;
                if (!routine.MoveNext())
                {
                    _routines.Pop();
                    continue;
                }

                if (routine.Current is IEnumerator nested) _routines.Push(nested);
                else return;
            }

            Stop();
        }
    }

    public static class EditorCoroutineUtility
    {
        /// <summary>
        /// The owner is ignored here, unlike the Editor Coroutines package, which stops the
        /// coroutine once its owner is garbage-collected.
        /// </summary>
        public static EditorCoroutine StartCoroutine(IEnumerator routine, object owner) => new EditorCoroutine(routine);

        public static void StopCoroutine(EditorCoroutine coroutine) => coroutine.Stop();
    }
}
