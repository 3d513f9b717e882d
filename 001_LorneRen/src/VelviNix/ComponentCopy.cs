/*
 * Copies settings from one Unity component to another of the exact same runtime type. Copy walks
 * the type and then its base classes, and the first one with an entry in TypeCopiers handles the
 * copy. Since the walk starts at the most derived type, a specific copier such as RectTransform's
 * wins over Transform's. When no copier matches, FieldCopier copies the component's fields by
 * reflection, skipping the four names in componentFields. The copier classes can also be used on
 * their own through ICopier.
 */
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace VelviNix
{
    public static class ComponentCopy
    {
        public interface ICopier { void Copy(object from, object to); }

        /// <summary>
        /// Yields the type itself, then each base up to object; for example RectTransform,
        /// Transform, Component, Object, object.
        /// </summary>
        public static IEnumerable<Type> TypeHierarchy(this Type type)
        {
            yield return type;

            Type baseType = type.BaseType;

            while (baseType != null)
            {
                yield return baseType;
                baseType = baseType.BaseType;
            }
        }

        public static void Copy(UnityEngine.Component from, UnityEngine.Component to)
        {
            // The parameters are typed as Component, so Unity's == makes destroyed components
            // count as null. Mismatched types are ignored without error.
            if (from == null || to == null) return;
            if (from.GetType() != to.GetType()) return;

            var type = from.GetType();
            var typeHierarchy = TypeHierarchy(type);

            bool typeIsDefined = typeHierarchy.Any(TypeCopiers.ContainsKey);
            bool typeIsUnityComponent = type.IsSubclassOf(typeof(UnityEngine.Component));

            foreach (var hierarchy in typeHierarchy)
            {
                if (TypeCopiers.ContainsKey(hierarchy))
                {
                    TypeCopiers[hierarchy].Copy(from, to);
                    // The break lets only the most derived match run. A class derived from
                    // LayoutGroup uses LayoutGroupCopier and gets just padding and child
                    // alignment.
                    break;
                }
            }

            // A component that no copier handles has its fields copied instead.
            if (!typeIsDefined && typeIsUnityComponent)
            {
                // These names are skipped only on this fallback path; FieldCopier.Copy applies no
                // skiplist.
                var componentFields = new HashSet<string>() { "m_GameObject", "m_Enabled", "m_EditorHideFlags", "m_EditorClassIdentifier" };
                FieldCopier.Apply(from, to, componentFields);
            }
        }

        /// <summary>
        /// Keys are exact types; subclasses reach them only through the hierarchy walk in Copy.
        /// </summary>
        private static readonly Dictionary<Type, ICopier> TypeCopiers = new Dictionary<Type, ICopier>()
        {
            { typeof(UnityEngine.Transform), new TransformCopier<UnityEngine.Transform>() },
            { typeof(UnityEngine.RectTransform), new RectTransformCopier() },
            { typeof(UnityEngine.UI.CanvasScaler), new CanvasScalerCopier() },
            { typeof(UnityEngine.UI.LayoutGroup), new LayoutGroupCopier() },
        };

        /// <summary>
        /// Public and non-public instance members; static members are never copied.
        /// </summary>
        public const BindingFlags CopyFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public abstract class TypedCopier<TComponent> : ICopier where TComponent : UnityEngine.Component
        {
            public void Copy(object from, object to)
            {
                // The is test accepts subclasses of TComponent, so a copier can be handed a
                // derived component directly.
                if (!(from is TComponent))
                    throw new System.Exception(string.Format("Copy source is not of type `{0}`", typeof(TComponent).Name));
                if (!(to is TComponent))
                    throw new System.Exception(string.Format("Copy target is not of type `{0}`", typeof(TComponent).Name));

                Copy(from as TComponent, to as TComponent);
            }

            protected abstract void Copy(TComponent from, TComponent to);
        }

        public class FieldCopier : ICopier
        {
            public void Copy(object from, object to)
            {
                if (from.GetType() != to.GetType())
                    throw new System.Exception("Copy source and target types do not match");

                Apply(from, to);
            }

            public static void Apply<T>(T from, T to, HashSet<string> skiplist = null)
            {
                if (from == null || to == null) return;
                if (skiplist == null) skiplist = new HashSet<string>();

                // Fields come from the runtime type, with the private serialized fields of its
                // script base classes.
                var fields = from.GetType().GetFields(ComponentCopy.CopyFlags).Concat(TypeHierarchy(from.GetType()).Skip(1)
                    .TakeWhile(t => t.IsSubclassOf(typeof(UnityEngine.MonoBehaviour))).SelectMany(t => t.GetFields(ComponentCopy.CopyFlags | BindingFlags.DeclaredOnly))
                    .Where(f => f.IsPrivate && f.IsDefined(typeof(UnityEngine.SerializeField), false)));

                // Values are assigned as they are, so reference-type fields end up shared between
                // the source and the target.
                foreach (var field in fields)
                {
                    if (skiplist.Contains(field.Name)) continue;
                    field.SetValue(to, field.GetValue(from));
                }
            }
        }

        public class PropertyCopier : ICopier
        {
            public void Copy(object from, object to)
            {
                if (from == null || to == null) return;
                if (from.GetType() != to.GetType())
                    throw new System.Exception("Copy source and target types do not match");

                var properties = from.GetType().GetProperties(ComponentCopy.CopyFlags);

                foreach (var property in properties)
                {
                    // Copies every instance property, public or not, that can be read and written.
                    if (property.CanRead && property.CanWrite)
                        property.SetValue(to, property.GetValue(from, null), null);
                }
            }
        }

        public class TransformCopier<TTransform> : TypedCopier<TTransform> where TTransform : UnityEngine.Transform
        {
            public TransformCopier()
            {
            }

            protected override void Copy(TTransform from, TTransform to)
            {
                // Only local values are copied; the target keeps its own parent, so its world
                // placement can differ.
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
                to.localScale = from.localScale;
            }
        }

        public class RectTransformCopier : TransformCopier<UnityEngine.RectTransform>
        {
            protected override void Copy(UnityEngine.RectTransform from, UnityEngine.RectTransform to)
            {
                // The base call copies position, rotation and scale. The offsets come last, after
                // the anchors they are measured from.
                base.Copy(from, to);

                to.anchorMin = from.anchorMin;
                to.anchorMax = from.anchorMax;

                to.pivot = from.pivot;
                to.anchoredPosition = from.anchoredPosition;

                to.offsetMin = from.offsetMin;
                to.offsetMax = from.offsetMax;
            }
        }

        public class CanvasScalerCopier : TypedCopier<UnityEngine.UI.CanvasScaler>
        {
            protected override void Copy(UnityEngine.UI.CanvasScaler from, UnityEngine.UI.CanvasScaler to)
            {
                // Settings for every scale mode are copied whatever uiScaleMode is, so switching
                // modes later keeps the source's values.
                to.uiScaleMode = from.uiScaleMode;

                to.referenceResolution = from.referenceResolution;
                to.screenMatchMode = from.screenMatchMode;

                to.matchWidthOrHeight = from.matchWidthOrHeight;
                to.physicalUnit = from.physicalUnit;

                to.scaleFactor = from.scaleFactor;
                to.referencePixelsPerUnit = from.referencePixelsPerUnit;
            }
        }

        public class LayoutGroupCopier : TypedCopier<UnityEngine.UI.LayoutGroup>
        {
            protected override void Copy(UnityEngine.UI.LayoutGroup from, UnityEngine.UI.LayoutGroup to)
            {
                // Padding is a reference type, so the target gets its own RectOffset.
                to.padding = new UnityEngine.RectOffset(from.padding.left, from.padding.right, from.padding.top, from.padding.bottom);
                // Only padding and child alignment are copied; other settings of derived layout
                // groups are left as they were.
                to.childAlignment = from.childAlignment;
            }
        }
    }
}
