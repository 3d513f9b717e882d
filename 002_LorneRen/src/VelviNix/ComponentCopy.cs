using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelveRia;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.UI;

namespace VelviNix
{
    public static class ComponentCopy
    {
        /// <summary>
        /// The copier is chosen by the runtime type of from, and to is assumed to be of a
        /// compatible type.
        /// </summary>
        public static void Copy(Component from, Component to)
        {
            var type = from.GetType();
            if (!CopierDict.TryGetValue(type, out var copier))
            {
                var fromHierarchy = new HashSet<Type>(from.GetType().TypeHierarchy());
                // For an unknown type, the registered type deepest in its own hierarchy is chosen
                // and cached. An unrelated key scores 0, and the Component entry matches every
                // component, so FieldCopier is the fallback.
                CopierDict[type] = copier =
                    CopierDict.MaxBy(
                        kv =>
                        {
                            var baseHierarchy = new HashSet<Type>(kv.Key.TypeHierarchy());
                            var hierarchyCount = baseHierarchy.Count;
                            baseHierarchy.IntersectWith(fromHierarchy);
                            // A key counts only when its whole hierarchy lies within the source's;
                            // the score is that depth, e.g. RectTransform 3 against Transform 2.
                            return baseHierarchy.Count >= hierarchyCount ? hierarchyCount : 0;
                        }).Value;
            }

            copier.Copy(from, to);
        }

        public const BindingFlags CopyFlags = BindingFlags.Instance
                                            | BindingFlags.Public
                                            | BindingFlags.NonPublic;

        public static IEnumerable<Type> TypeHierarchy(this Type type)
        {
            // This assumes the type derives from Component; any other type would walk past object
            // and fail.
            while (type != typeof(Component))
            {
                yield return type;
                type = type.BaseType;
            }

            yield return typeof(Component);
        }

        private static readonly Dictionary<Type, ICopier> CopierDict = new Dictionary<Type, ICopier>
                                                                       {
                                                                           [typeof(Component)]   = new FieldCopier(),
                                                                           [typeof(Transform)]   = new TransformCopier<Transform>(),
                                                                           [typeof(RectTransform)]   = new RectTransformCopier(),
                                                                           [typeof(LayoutGroup)] = new LayoutGroupCopier(),
                                                                           [typeof(CanvasScaler)]        = new CanvasScalerCopier(),
                                                                       };

        public interface ICopier
        {
            void Copy(object from, object to);
        }

        public abstract class TypedCopier<TComponent> : ICopier where TComponent : Component
        {
            protected abstract void Copy(TComponent from, TComponent to);

            public void Copy(object from, object to) =>
                Copy((TComponent) from, (TComponent) to);
        }

        public class FieldCopier : ICopier
        {
            public static void Apply<T>(T from, T to, HashSet<string> skiplist = null)
            {
                // The source's runtime type's fields, with the private serialized fields of its
                // script base classes.
                var fields = from.GetType().GetFields(CopyFlags).Concat(from.GetType().TypeHierarchy().Skip(1)
                    .TakeWhile(t => t.IsSubclassOf(typeof(MonoBehaviour))).SelectMany(t => t.GetFields(CopyFlags | BindingFlags.DeclaredOnly))
                    .Where(f => f.IsPrivate && f.IsDefined(typeof(SerializeField), false)));
                foreach (var field in fields)
                {
                    // A null skip list copies every field.
                    if (skiplist == null || !skiplist.Contains(field.Name))
                    {
                        field.SetValue(to, field.GetValue(from));
                    }
                }
            }

            public void Copy(object from, object to) => Apply(from, to);
        }

        public class PropertyCopier : ICopier
        {
            private static readonly HashSet<string> Exceptions = new HashSet<string>
                                                                 {
                                                                     "hideFlags",
                                                                     "name",
                                                                     "tag",
                                                                 };

            public void Copy(object from, object to)
            {
                var properties = from.GetType().GetProperties(CopyFlags);
                foreach (var property in properties)
                {
                    // The object identity properties are skipped, so the target keeps its own
                    // name, tag and flags.
                    if (!Exceptions.Contains(property.Name) && property.CanRead && property.CanWrite)
                    {
                        property.SetValue(to, property.GetValue(from));
                    }
                }
            }
        }

        public class TransformCopier<TTransform> : TypedCopier<TTransform> where TTransform : Transform
        {
            protected override void Copy(TTransform from, TTransform to)
            {
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
                to.localScale = from.localScale;
            }
        }

        public class RectTransformCopier : TransformCopier<RectTransform>
        {
            protected override void Copy(RectTransform from, RectTransform to)
            {
                // The local position, rotation and scale are copied first, then the RectTransform
                // layout values override them.
                base.Copy(from, to);
                to.anchorMin = from.anchorMin;
                to.anchorMax = from.anchorMax;
                to.anchoredPosition = from.anchoredPosition;
                to.sizeDelta = from.sizeDelta;
                to.pivot = from.pivot;
            }
        }

        public class LayoutGroupCopier : TypedCopier<LayoutGroup>
        {
            private static readonly HashSet<string> Skiplist = new HashSet<string>
                                                               {
                                                                   "m_Padding",
                                                               };

            protected override void Copy(LayoutGroup from, LayoutGroup to)
            {
                // m_Padding is skipped because copying it as a field does not take effect; the
                // padding is rebuilt below as a new RectOffset, so the two components do not share
                // one instance.
                FieldCopier.Apply(from, to, Skiplist);
                
                // NOTE: なぜか Layout の Padding はフィールドのコピーではコピーできない。
                to.padding = new RectOffset(
                                            from.padding.left,
                                            from.padding.right,
                                            from.padding.top,
                                            from.padding.bottom);
            }
        }

        public class CanvasScalerCopier : TypedCopier<CanvasScaler>
        {
            protected override void Copy(CanvasScaler from, CanvasScaler to)
            {
                to.enabled = false; // NOTE: なぜか、referenceResolution周りが正しく反映できないので、一度下げてから、有効化する。
                // Disabling the scaler before the copy and enabling it again afterwards makes the
                // new reference resolution take effect.
                FieldCopier.Apply(from, to);
                to.enabled = true;
            }
        }
    }
}
