using System.Linq;
using UnityEngine;

namespace VelveRia
{
    /// <summary>
    /// Instance is the loaded asset of type T.
    /// </summary>
    public abstract class SingletonScriptableObject<T> : ScriptableObject where T : SingletonScriptableObject<T>
    {
        private static T _instance;

        public static T Instance => _instance != null ? _instance : _instance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
    }

    /// <summary>
    /// Instance is the scene's T, made on a new GameObject when there is none.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        private static T _instance;

        public static T Instance => _instance != null ? _instance
            : _instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
