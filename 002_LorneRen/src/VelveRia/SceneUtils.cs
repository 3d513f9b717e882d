using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace VelveRia
{
    /// <summary>
    /// Components found here include those on inactive objects.
    /// </summary>
    public static class SceneUtils
    {
        public static IEnumerable<T> FindAllComponents<T>(Scene scene)
            => scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(true));

        /// <summary>
        /// Covers only the scenes counted by sceneCount, and the search runs again each time the
        /// result is enumerated.
        /// </summary>
        public static IEnumerable<T> FindAllComponentsInAllScenes<T>()
            => Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => FindAllComponents<T>(SceneManager.GetSceneAt(i)));
    }
}
