using System;
using System.Linq;
using TMPro;
using VelveRia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorneRen {
    [CreateAssetMenu(
        fileName = "ThemeMeta",
        menuName = "Theming/Theme Meta"
    )]
    public sealed partial class ThemeMeta : SingletonScriptableObject<ThemeMeta> {
        public static ThemeMeta Instance => LoadResource($"Theming/{nameof(ThemeMeta)}");

        public static void CleanTheme() =>
            UpdateTheme((Theme t) => t.Raw<TextMeshProUGUI>());

        /// <summary>
        /// Includes inactive children in every root of the scene that UsingRootTheme provides.
        /// </summary>
        public static bool UpdateTheme<T>(Action<T> action) where T : MonoBehaviour => UsingRootTheme(
            scene => scene.GetRootGameObjects().SelectMany(i => i.GetComponentsInChildren<T>(true))
                .Each(action)
        );

        public static void ApplyTheme() =>
            SceneManager.GetActiveScene().GetRootGameObjects().Each(ApplyTheme);

        public static void ApplyTheme(Scene scene) =>
            scene.GetRootGameObjects().Each(ApplyTheme);

        public static void ApplyTheme(GameObject root) =>
            root.GetComponentsInChildren<IThemed>(true) // Does not check container's state
                .Where(i => i is Theme ^ !(i is MonoBehaviour) || i is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                .Each(ApplyTheme);

        public static void ApplyTheme(IThemed themed) => UsingRootTheme(
            theme => {
                // This cast throws if the themed item is not a MonoBehaviour.
                Debug.Log($"Applying {theme.name} to {((MonoBehaviour) themed).gameObject.name}");
                themed.ApplyTheme(theme);
            }
        );

        public static bool IsSelectedTheme(Theme theme) => UsingRootTheme(i => i == theme);
    }
}
