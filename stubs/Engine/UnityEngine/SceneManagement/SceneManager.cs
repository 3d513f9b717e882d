// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager): scenes held in memory, each with its root objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene values carry only an integer handle and look up their record in SceneManager's table
    /// on every access, so a scene that RemoveScene has dropped reads as invalid, unloaded and
    /// empty. Root objects live in each record's root list, and AddRoot, RemoveRoot and MakeAsset
    /// keep that list in step with the handle stored on the object.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        internal SceneData Data => SceneManager.Find(m_Handle);

        public int handle => m_Handle;
        public string name => Data?.Name;
        public string path => Data?.Path ?? "";
        public bool isLoaded => Data?.Loaded ?? false;
        public bool isDirty => Data?.Dirty ?? false;
        public bool IsValid() => Data != null;

        public GameObject[] GetRootGameObjects() => Data?.RootTransforms.Select(t => t.gameObject).ToArray() ?? new GameObject[0];
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    internal sealed class SceneData
    {
        public string Name, Path;
        public bool Loaded = true, Dirty;
        public readonly List<Transform> RootTransforms = new List<Transform>();
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        /// <summary>The loaded scenes in load order (the DontDestroyOnLoad scene is not among them).</summary>
        static readonly List<int> s_Loaded = new List<int>();
        static int s_Active, s_NextHandle, s_DontDestroy;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => Reset();

        internal static SceneData Find(int handle) => s_Scenes.TryGetValue(handle, out var data) ? data : null;

        public static int sceneCount => s_Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByPath(string scenePath) => new Scene(s_Loaded.FirstOrDefault(h => s_Scenes[h].Path == scenePath));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !s_Loaded.Contains(scene.handle)) return false;
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            if (old != scene)
                activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene CreateScene(string sceneName) => AddScene(sceneName, "");

        /// <summary>
        /// The hook for the editor's scenes held by path: adds a loaded scene with that name and path.
        /// RemoveScene unloads one again.
        /// </summary>
        internal static Scene AddScene(string name, string path)
        {
            s_Scenes[++s_NextHandle] = new SceneData { Name = name, Path = path };
            s_Loaded.Add(s_NextHandle);
            return new Scene(s_NextHandle);
        }

        /// <summary>Unloads a scene: its objects are destroyed; another loaded scene becomes active if it was.</summary>
        internal static void RemoveScene(Scene scene)
        {
            if (!s_Loaded.Remove(scene.handle)) return;
            foreach (GameObject root in scene.GetRootGameObjects())
                Object.DestroyImmediate(root);
            s_Scenes[scene.handle].Loaded = false;
            s_Scenes.Remove(scene.handle);
            if (s_Active == scene.handle && s_Loaded.Count > 0)
                SetActiveScene(new Scene(s_Loaded[0]));
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A child object, or a scene with no record, is skipped here without any message,
            // where Unity reports an error for both.
            if (go.transform.m_Parent is object || scene.Data == null) return;
            RemoveRoot(go);
            AddRoot(go, scene.handle);
        }

        internal static Scene DontDestroyOnLoadScene
        {
            get
            {
                if (s_DontDestroy == 0)
                    s_Scenes[s_DontDestroy = ++s_NextHandle] = new SceneData { Name = "DontDestroyOnLoad" };
                return new Scene(s_DontDestroy);
            }
        }

        internal static void AddRoot(GameObject go, int handle)
        {
            go.m_Scene = handle;
            Find(handle)?.RootTransforms.Add(go.transform);
        }

        internal static void RemoveRoot(GameObject go) => Find(go.m_Scene)?.RootTransforms.Remove(go.transform);

        /// <summary>Takes a root object out of every scene, as an asset (a prefab) is.</summary>
        internal static void MakeAsset(GameObject go)
        {
            RemoveRoot(go);
            go.m_Scene = 0;
        }

        /// <summary>Drops every scene and the scene-change listeners, and makes one new, empty, active scene.</summary>
        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_DontDestroy = 0;
            activeSceneChanged = null;
            s_Active = AddScene("", "").handle;
        }
    }
}
