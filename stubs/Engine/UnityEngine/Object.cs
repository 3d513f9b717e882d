// Stand-in for UnityEngine.Object and Resources: Unity's null semantics, names, Destroy, Instantiate and the live-object registry.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Every object not yet destroyed, in creation order.</summary>
        internal static readonly List<Object> Live = new List<Object>();
        static int s_NextId;

        readonly int m_InstanceID = ++s_NextId;
        string m_Name = "";
        bool m_Destroyed;

        internal bool IsDestroyed => m_Destroyed;
        internal void MarkDestroyed() => m_Destroyed = true;

        public Object()
        {
            Live.Add(this);
        }

        public string name
        {
            get => this is Component c ? c.gameObject.name : m_Name;
            set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
        }

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.m_Destroyed;
            if (b is null) return a.m_Destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        /// <summary>The object goes at the end of the current frame (Host.Frame), as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null && !Host.PendingDestroy.Contains(obj))
                Host.PendingDestroy.Add(obj);
        }

        public static void Destroy(Object obj, float t) => Destroy(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
                obj.DestroyNow();
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);

        /// <summary>Sends the leaving messages and marks this object destroyed; subclasses detach first.</summary>
        internal virtual void DestroyNow() => Unregister();

        internal void Unregister()
        {
            m_Destroyed = true;
            Live.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
                SceneManager.MoveGameObjectToScene(go.transform.root.gameObject, SceneManager.DontDestroyOnLoadScene);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Live objects of type T, leaving out components of inactive GameObjects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Live.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();

        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));

        /// <summary>
        /// A GameObject or component clones its whole hierarchy: each component's serialized fields are
        /// copied, references into the cloned hierarchy pointing at the clones. Other objects copy
        /// their serialized fields. Awake and OnEnable run once the clone is complete.
        /// </summary>
        static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.m_Name = original.m_Name + "(Clone)";
                if (copy is ScriptableObject so)
                    so.Created();
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneShell(map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    Serializer.CopyFields(from, pair.Value, o => o is object && map.TryGetValue(o, out var to) ? to : o);
            clone.name = source.name + "(Clone)";

            Transform t = clone.transform, st = source.transform;
            if (pose is (Vector3 position, Quaternion rotation))
            {
                t.SetParent(parent, false);
                t.SetPositionAndRotation(position, rotation);
            }
            else if (parent == null || worldPositionStays)
            {
                t.SetParent(parent, false);
                t.SetPositionAndRotation(st.position, st.rotation);
            }
            else
                t.SetParent(parent, false);
            GameObject.Activate(clone.transform);
            return map[original];
        }

        /// <summary>A copy of this non-GameObject object, its serialized fields copied by value.</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)Activator.CreateInstance(GetType(), true);
            Serializer.CopyFields(this, copy, o => o);
            return copy;
        }
    }

    public static class Resources
    {
        /// <summary>Every live object of type T: assets, inactive and active ones alike.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }
}
