// Stand-in for UnityEngine.AssetBundle: a JSON file {"assets": {"<name>": {"type": "<type name>", "text": "<TextAsset text>"}}} read on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        Dictionary<string, JObject> m_Assets;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        /// <summary>Reads the file's asset table, or null when the file is not such JSON.</summary>
        static Dictionary<string, JObject> Read(string path)
        {
            try
            {
                return ((JObject)JObject.Parse(File.ReadAllText(path))["assets"]).Properties().ToDictionary(p => p.Name, p => (JObject)p.Value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(Task.Run(() => Read(path)));

        internal static AssetBundle Make(Dictionary<string, JObject> assets) => assets == null ? null : new AssetBundle { m_Assets = assets };

        public string[] GetAllAssetNames() => m_Assets.Keys.ToArray();

        /// <summary>
        /// The asset of that name: an object of the stored type (a GameObject outside any scene, a TextAsset with
        /// its text), made once; null when it is missing or not a T.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            if (name == null || !m_Assets.TryGetValue(name, out JObject entry))
                return null;
            if (!m_Loaded.TryGetValue(name, out Object asset) || asset == null)
            {
                string typeName = (string)entry["type"];
                Type stored = typeof(Object).Assembly.GetType(typeName) ?? typeof(Object).Assembly.GetType("UnityEngine." + typeName);
                if (stored == null || !typeof(Object).IsAssignableFrom(stored))
                    return null;
                if (stored == typeof(GameObject))
                {
                    asset = new GameObject(name);
                    SceneManager.MakeAsset((GameObject)asset);
                }
                else if (stored == typeof(TextAsset))
                    asset = new TextAsset((string)entry["text"] ?? "");
                else if (typeof(ScriptableObject).IsAssignableFrom(stored))
                    asset = ScriptableObject.CreateInstance(stored);
                else
                    asset = (Object)Activator.CreateInstance(stored, true);
                asset.name = name;
                m_Loaded[name] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in m_Loaded.Values)
                    DestroyImmediate(asset);
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly Task<Dictionary<string, JObject>> m_Task;
        AssetBundle m_Bundle;

        internal AssetBundleCreateRequest(Task<Dictionary<string, JObject>> task)
        {
            m_Task = task;
            m_IsDone = () => task.IsCompleted;
        }

        /// <summary>The loaded bundle once done (made on first use, on the main thread); null for a file that is not a bundle.</summary>
        public AssetBundle assetBundle => m_Bundle ??= isDone ? AssetBundle.Make(m_Task.Result) : null;
    }
}
