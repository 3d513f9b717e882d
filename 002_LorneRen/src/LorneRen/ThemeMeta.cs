using System;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif
using UnityEngine;
using UnityEngine.SceneManagement;

using VelveRia;


namespace LorneRen
{
[CreateAssetMenu(fileName = "ThemeMeta", menuName = "Theming/Theme Meta")]
public sealed class ThemeMeta : SingletonScriptableObject<ThemeMeta>
{
    public static  ThemeMeta Instance => SingletonScriptableObject<ThemeMeta>.Instance;
    [SerializeField] private Theme _theme = null;

    private static Theme _runtimeTheme;
    /// <summary>
    /// Outside play mode the selected asset is returned directly, so edits change it; in play mode
    /// a copy is made once and kept across scene loads, leaving the asset untouched.
    /// </summary>
    private static Theme RuntimeTheme
    {
        get
        {
            if(! Application.isPlaying)
                return Instance._theme;

            if (_runtimeTheme == null)
            {
                _runtimeTheme = Instantiate(Instance._theme);
                DontDestroyOnLoad(_runtimeTheme);
            }

            return _runtimeTheme;
        }
    }

    private void OnEnable()
    {
        // Removed again in OnDisable, so each enabled asset rethemes every scene once per change.
        SceneManager.activeSceneChanged += ActiveSceneChanged;

        if (Application.isPlaying)
            ThemeAllScenes();
    }

    private void OnDisable() => SceneManager.activeSceneChanged -= ActiveSceneChanged;

    private void ActiveSceneChanged(Scene a, Scene b) => ThemeAllScenes();

    /// <summary>
    /// Drops the play-mode copy so the next access clones the selected theme again, then rethemes
    /// everything from it.
    /// </summary>
    public static void CleanTheme()
    {
        if (_runtimeTheme != null)
            Destroy(_runtimeTheme.gameObject);

        _runtimeTheme = null;

        Instance.ThemeAllScenes();
    }

    /// <summary>
    /// Returns false without retheming when the theme object has no component of type T.
    /// </summary>
    public static bool UpdateTheme<T>(Action<T> action) where T : MonoBehaviour
    {
        Debug.Assert(Application.isPlaying);

        var themed = RuntimeTheme.GetComponent<T>();
        if (themed == null)
            return false;
        else
            action.Invoke(themed);

        Instance.ThemeAllScenes();
        return true;
    }

    public static void ApplyTheme()                    => Instance.ThemeActiveScene();
    public static void ApplyTheme(Scene scene)         => Instance.ThemeScene(scene);
    public static void ApplyTheme(GameObject root)     => Instance.ThemeHierarchy(root);
    public static void ApplyTheme(IThemed themed)
    {
        themed.ApplyTheme(RuntimeTheme);

#if UNITY_EDITOR
        if(!Application.isPlaying)
        {
            var monoThemed = themed as MonoBehaviour;
            if(monoThemed is not null)
            {
                // Records overrides on every child component so theme-driven field changes stick
                // to the prefab instance instead of reverting.
                if (PrefabUtility.GetPrefabInstanceStatus(monoThemed) is PrefabInstanceStatus.Connected)
                {
                    // Recussively Traverse & Propgate Scriptable Object Field Changes in PrefabE.g. ThemeColor, ThemeSprite
                    foreach (var component in monoThemed.GetComponentsInChildren<Component>(true))
                        if (component != null)
                            PrefabUtility.RecordPrefabInstancePropertyModifications(component);
                }

                // Prefab _Instances_ must also save their modifications (like prefabs themselves)
                EditorSceneManager.MarkSceneDirty(monoThemed.gameObject.scene);
            }
        }
#endif
    }

    public static bool IsSelectedTheme(Theme theme) => Instance._theme == theme;

    /// <summary>
    /// Includes inactive children.
    /// </summary>
    private void    ThemeHierarchy(GameObject root) => ThemeTargets(root.GetComponentsInChildren<IThemed>(true));

    private void    ThemeActiveScene()              => ThemeScene(SceneManager.GetActiveScene());
    private void    ThemeScene(Scene scene)         => ThemeTargets(SceneUtils.FindAllComponents<IThemed>(scene));

    private void    ThemeAllScenes()                => ThemeTargets(SceneUtils.FindAllComponentsInAllScenes<IThemed>());
    private void    ThemeTargets(IEnumerable<IThemed> targets)
    {
        foreach(var target in targets)
            ApplyTheme(target);
    }
}
}
