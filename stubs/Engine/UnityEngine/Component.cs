// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject: lifetime messages and coroutines as Unity runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        // Engine state is private: the parts copy components' fields by reflection and must not move it.
        GameObject m_GameObject;
        bool m_Awake;

        internal void Attach(GameObject go) => m_GameObject = go;
        internal bool IsAwake => m_Awake;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);

        /// <summary>Awake (once) and OnEnable when its GameObject becomes active in the hierarchy.</summary>
        internal virtual void Activated()
        {
            if (!m_Awake)
            {
                m_Awake = true;
                Messages.Send(this, "Awake");
            }
        }

        internal virtual void Deactivated() { }

        internal override void DestroyNow()
        {
            if (m_GameObject.activeInHierarchy)
                Deactivated();
            if (m_Awake)
                Messages.Send(this, "OnDestroy");
            m_GameObject.m_Components.Remove(this);
            Unregister();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        bool m_EnableSent;

        internal bool EnableSent => m_EnableSent;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (IsAwake && gameObject.activeInHierarchy)
                    SendEnabled(value);
            }
        }

        public bool isActiveAndEnabled => m_EnableSent;

        void SendEnabled(bool on)
        {
            m_EnableSent = on;
            Messages.Send(this, on ? "OnEnable" : "OnDisable");
        }

        internal override void Activated()
        {
            base.Activated();
            if (m_Enabled && !m_EnableSent && !IsDestroyed && gameObject.activeInHierarchy)
                SendEnabled(true);
        }

        internal override void Deactivated()
        {
            if (m_EnableSent)
                SendEnabled(false);
            if (this is MonoBehaviour mb)
                mb.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        bool m_Started;

        internal bool Started => m_Started;
        internal void MarkStarted() => m_Started = true;

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Host.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.m_Done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.Coroutines)
                if (c.m_Owner == this && c.m_Root == routine)
                    c.m_Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.Coroutines)
                if (c.m_Owner == (object)this)
                    c.m_Done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }

        internal void Created()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            Messages.Send(this, "OnDisable");
            Messages.Send(this, "OnDestroy");
            Unregister();
        }
    }
}
