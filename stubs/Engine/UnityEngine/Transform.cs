// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy with local and world position, rotation and scale, and uGUI's rect layout values.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Local position, rotation and scale are stored, and world values are worked out on each
    /// access: reads walk up the parent chain and writes convert back down it. RectTransform
    /// overrides LocalPos, so its local x and y come from its anchors, pivot and anchoredPosition
    /// inside the parent's rect. Parenting keeps the parent's child list and the scene's root list
    /// in step, and it passes activation changes on through GameObject.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        internal virtual Vector3 LocalPos { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Vector3 localPosition { get => LocalPos; set => LocalPos = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent is null ? LocalPos : m_Parent.TransformPoint(LocalPos);
            set => LocalPos = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        static Vector3 InverseScale(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = LocalPos + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent is null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_Parent is null ? point : m_Parent.InverseTransformPoint(point);
            return InverseScale(Quaternion.Inverse(m_LocalRotation) * (p - LocalPos), m_LocalScale);
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, vector);
            return m_Parent is null ? v : m_Parent.TransformVector(v);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 v = m_Parent is null ? vector : m_Parent.InverseTransformVector(vector);
            return InverseScale(Quaternion.Inverse(m_LocalRotation) * v, m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
                rotation = Quaternion.LookRotation(direction, worldUp);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.m_Parent is object) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        /// <summary>
        /// The children are copied before enumerating, so a foreach that reparents or destroys
        /// children still visits every original child. Unity's enumerator reads children live by
        /// index and can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>With worldPositionStays the world position, rotation and scale are kept; the local values are kept otherwise.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is object && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make a GameObject a child of itself or of its descendants.");
                return;
            }
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            int scene = gameObject.scene.handle;
            bool wasActive = gameObject.activeInHierarchy;
            Detach();
            // Unlike Unity, changing the parent here sends no OnBeforeTransformParentChanged,
            // OnTransformParentChanged or OnTransformChildrenChanged message.
            m_Parent = parent;
            if (parent is null) SceneManager.AddRoot(gameObject, scene);
            else parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                m_LocalScale = parent is null ? s : InverseScale(s, parent.lossyScale);
                rotation = r;
                position = p;
            }
            if (wasActive && !gameObject.activeInHierarchy) GameObject.Deactivate(this);
            else if (!wasActive && gameObject.activeInHierarchy) GameObject.Activate(this);
        }

        /// <summary>Takes this transform out of its parent's children, or out of its scene's roots.</summary>
        internal void Detach()
        {
            if (m_Parent is null) SceneManager.RemoveRoot(gameObject);
            else m_Parent.m_Children.Remove(this);
            m_Parent = null;
        }

        List<Transform> Siblings => m_Parent?.m_Children ?? gameObject.scene.Data?.RootTransforms;

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is object; t = t.m_Parent)
                if (t == parent) return true;
            return false;
        }

        /// <summary>The descendant at a path of child names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        internal void CopyLocal(Transform to) => Serializer.CopyFields(this, to, o => o);

        /// <summary>Puts a RectTransform in place of a GameObject's plain Transform, as adding a RectTransform does.</summary>
        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform { m_Parent = old.m_Parent };
            rt.Attach(go);
            if (old.m_Parent is object) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            else if (go.scene.Data is SceneData scene) scene.RootTransforms[scene.RootTransforms.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            go.m_Components[0] = rt;
            rt.localPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            old.Unregister();
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : default;

        /// <summary>The point in the parent's rect that anchoredPosition is measured from.</summary>
        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return p.min + Vector2.Scale(p.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));
            }
        }

        internal override Vector3 LocalPos
        {
            get { Vector2 p = AnchorReference + m_AnchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = (Vector2)value - AnchorReference; m_LocalPosition = value; }
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => Change(ref m_AnchorMin, value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Change(ref m_AnchorMax, value); }
        public Vector2 pivot { get => m_Pivot; set => Change(ref m_Pivot, value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Change(ref m_SizeDelta, value); }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }

        /// <summary>The parent's rect size between the anchors plus sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>Sets a layout value; when the rect's size changes, its components hear OnRectTransformDimensionsChange.</summary>
        void Change(ref Vector2 field, Vector2 value)
        {
            Vector2 before = rect.size;
            field = value;
            if (rect.size == before || !gameObject.activeInHierarchy) return;
            // Only this object's own components hear the message here. Child RectTransforms whose
            // rect changes along with this one are not told, unlike in Unity.
            foreach (Component c in gameObject.m_Components.ToArray())
                if (c.IsAwake && !(c is Transform))
                    Messages.Send(c, "OnRectTransformDimensionsChange");
        }
    }
}
