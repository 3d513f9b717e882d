// Stand-in for UnityEditor.SceneManagement.EditorSceneManager's scene files: a saved scene is held by path as copies of its root objects, and opened as copies again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor.SceneManagement
{
    public enum OpenSceneMode
    {
        Single,
        Additive
    }

    public static partial class EditorSceneManager
    {
        private static readonly Dictionary<string, GameObject[]> Saved = new Dictionary<string, GameObject[]>();

        /// <summary>Loads the scene saved at the path as a new scene; Single closes the other scenes and makes it active.</summary>
        public static Scene OpenScene(string scenePath, OpenSceneMode mode = OpenSceneMode.Single)
        {
            if (!Saved.TryGetValue(scenePath, out var roots) || roots.Any(r => r == null))
                throw new ArgumentException("Scene file not found: '" + scenePath + "'.");
            var others = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).ToList();
            var scene = SceneManager.AddScene(Path.GetFileNameWithoutExtension(scenePath), scenePath);
            foreach (var root in roots)
            {
                var copy = Object.Instantiate(root);
                copy.name = root.name;
                SceneManager.MoveGameObjectToScene(copy, scene);
            }

            if (mode != OpenSceneMode.Single) return scene;
            SceneManager.SetActiveScene(scene);
            others.ForEach(SceneManager.RemoveScene);
            return scene;
        }

        /// <summary>Saves the scene to its path, or to dstScenePath (which becomes its path unless saveAsCopy).</summary>
        public static bool SaveScene(Scene scene, string dstScenePath = "", bool saveAsCopy = false)
        {
            var path = dstScenePath == "" ? scene.path : dstScenePath;
            if (!scene.isLoaded || path == "") return false;
            if (Saved.TryGetValue(path, out var old))
                foreach (var root in old)
                    Object.DestroyImmediate(root);
            Saved[path] = scene.GetRootGameObjects().Select(root => PrefabUtility.Copy(root, root.name)).ToArray();
            if (!saveAsCopy)
            {
                scene.Data.Path = path;
                scene.Data.Name = Path.GetFileNameWithoutExtension(path);
                scene.Data.Dirty = false;
            }

            return true;
        }

        /// <summary>Unloads the scene; the last loaded scene cannot be closed.</summary>
        public static bool CloseScene(Scene scene, bool removeScene)
        {
            if (!scene.isLoaded || SceneManager.sceneCount == 1) return false;
            SceneManager.RemoveScene(scene);
            return true;
        }
    }
}
