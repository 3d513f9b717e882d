// Stand-in for UnityEditor.SceneManagement.EditorSceneManager (the member part 002's runtime code calls; the editor stand-in holds the rest in its own part of this class).
using UnityEngine.SceneManagement;

namespace UnityEditor.SceneManagement
{
    public static partial class EditorSceneManager
    {
        /// <summary>Marks a loaded scene as having unsaved changes.</summary>
        public static bool MarkSceneDirty(Scene scene)
        {
            if (scene.Data == null) return false;
            scene.Data.Dirty = true;
            return true;
        }
    }
}
