// Stand-in for UnityEngine.GameObject: components (RequireComponent, DisallowMultipleComponent), activation and scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary>The handle of the scene a root object is in (0: none, as a prefab asset's); children follow their root.</summary>
        internal int m_Scene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddRaw(typeof(Transform));
            SceneManager.AddRoot(this, SceneManager.GetActiveScene().handle);
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public Scene scene => new Scene(transform.root.gameObject.m_Scene);
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool parentActive = transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive) return;
            if (value) Activate(transform);
            else Deactivate(transform);
        }

        /// <summary>Awake then OnEnable for each component of the active objects of a hierarchy, parents first.</summary>
        internal static void Activate(Transform root)
        {
            if (!root.gameObject.activeInHierarchy) return;
            foreach (Component c in root.gameObject.m_Components.ToArray())
                if (!c.IsDestroyed && root.gameObject.activeInHierarchy)
                    c.Activated();
            foreach (Transform child in root.m_Children.ToArray())
                Activate(child);
        }

        /// <summary>OnDisable for the enabled behaviours of a hierarchy; their coroutines stop.</summary>
        internal static void Deactivate(Transform root)
        {
            foreach (Component c in root.gameObject.m_Components.ToArray())
                c.Deactivated();
            foreach (Transform child in root.m_Children.ToArray())
                Deactivate(child);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the RequireComponent types first; Awake and OnEnable run at once on an active object.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
                return transform is RectTransform || type == typeof(Transform) ? transform : Transform.MakeRect(this);
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                if (t.IsDefined(typeof(DisallowMultipleComponent), false) && GetComponent(t) != null)
                {
                    Debug.LogError($"Can't add component '{type.Name}' to {name} because such a component is already added to the game object!");
                    return null;
                }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);
            Component c = AddRaw(type);
            if (activeInHierarchy)
                c.Activated();
            return c;
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>Depth first, this object first; inactive objects only when asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) return;
                found.AddRange(t.gameObject.m_Components.OfType<T>());
                foreach (Transform child in t.m_Children)
                    Walk(child);
            }
            Walk(transform);
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = transform; t is object; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.m_Components.OfType<T>());
            return found.ToArray();
        }

        /// <summary>An inactive, message-less copy of this hierarchy, each original mapped to its copy.</summary>
        internal GameObject CloneShell(Dictionary<Object, Object> map)
        {
            var go = new GameObject(name);
            map[this] = go;
            if (transform is RectTransform)
                Transform.MakeRect(go);
            transform.CopyLocal(go.transform);
            map[transform] = go.transform;
            foreach (Component c in m_Components.Skip(1))
                map[c] = go.AddRaw(c.GetType());
            foreach (Transform child in transform.m_Children)
                child.gameObject.CloneShell(map).transform.SetParent(go.transform, false);
            go.m_ActiveSelf = m_ActiveSelf;
            return go;
        }

        internal override void DestroyNow()
        {
            if (activeInHierarchy)
                Deactivate(transform);
            transform.Detach();
            DestroyTree(transform);
        }

        static void DestroyTree(Transform t)
        {
            foreach (Transform child in t.m_Children.ToArray())
                DestroyTree(child);
            GameObject go = t.gameObject;
            foreach (Component c in go.m_Components.AsEnumerable().Reverse().ToArray())
            {
                if (c.IsAwake)
                    Messages.Send(c, "OnDestroy");
                c.Unregister();
            }
            go.Unregister();
        }
    }
}
