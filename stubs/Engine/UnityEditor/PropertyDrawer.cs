// Stand-in for UnityEditor.PropertyDrawer and CustomPropertyDrawer: the drawer of a field, chosen by its PropertyAttribute or its type.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CustomPropertyDrawer : Attribute
    {
        public CustomPropertyDrawer(Type type, bool useForChildren = false)
        {
            Type = type;
            UseForChildren = useForChildren;
        }

        internal Type Type { get; }
        internal bool UseForChildren { get; }
    }

    public abstract class PropertyDrawer
    {
        public PropertyAttribute attribute { get; private set; }
        public FieldInfo fieldInfo { get; private set; }

        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) => EditorGUI.LabelField(position, label);

        public virtual float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUI.LineHeight;

        /// <summary>The drawer kept for this property of its serialized object: one for the field's attribute, else for its type (or a generic or base type with useForChildren); arrays have none, their elements do.</summary>
        internal static PropertyDrawer For(SerializedProperty property)
        {
            var so = property.serializedObject;
            if (so.Drawers.TryGetValue(property.propertyPath, out var drawer)) return drawer;
            var n = property.N;
            if (n.Field != null && !n.IsArray)
            {
                var attr = n.Field.GetCustomAttributes<PropertyAttribute>(true).FirstOrDefault(a => DrawerType(a.GetType()) != null);
                var type = DrawerType(attr?.GetType() ?? n.Type);
                if (type != null)
                {
                    drawer = (PropertyDrawer)Activator.CreateInstance(type, true);
                    drawer.attribute = attr;
                    drawer.fieldInfo = n.Field;
                }
            }

            return so.Drawers[property.propertyPath] = drawer;
        }

        private static Type DrawerType(Type type)
        {
            var drawers = Editor.Attributed<CustomPropertyDrawer>().ToList();
            for (var t = type; t != null; t = t.BaseType)
            {
                var found = drawers.FirstOrDefault(d => (d.attr.Type == t || t.IsGenericType && d.attr.Type == t.GetGenericTypeDefinition()) &&
                                                        (t == type || d.attr.UseForChildren));
                if (found.type != null) return found.type;
            }

            return null;
        }
    }
}
