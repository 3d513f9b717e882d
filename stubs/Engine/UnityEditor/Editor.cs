// Stand-in for UnityEditor.Editor, CustomEditor and CanEditMultipleObjects: an object's inspector, chosen by [CustomEditor] and set up before its OnEnable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomEditor : Attribute
    {
        public CustomEditor(Type inspectedType, bool editorForChildClasses = false)
        {
            InspectedType = inspectedType;
            EditorForChildClasses = editorForChildClasses;
        }

        internal Type InspectedType { get; }
        internal bool EditorForChildClasses { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CanEditMultipleObjects : Attribute
    {
    }

    public class Editor : ScriptableObject
    {
        [ThreadStatic] private static Object _creating;
        private SerializedObject _serializedObject;

        public Editor() => target = _creating;

        public Object target { get; set; }
        /// <summary>
        /// This is only ever the one target, while Unity lists every selected object when an editor
        /// marked [CanEditMultipleObjects] inspects several.
        /// </summary>
        public Object[] targets => new[] { target };
        public SerializedObject serializedObject => _serializedObject ??= new SerializedObject(target);

        public virtual void OnInspectorGUI() => DrawDefaultInspector();

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, whose header shows the inspected object's icon
        /// and title.
        /// </summary>
        protected virtual void OnHeaderGUI() { }

        public bool DrawDefaultInspector()
        {
            EditorGUI.BeginChangeCheck();
            serializedObject.Update();
            DrawPropertiesExcluding(serializedObject);
            serializedObject.ApplyModifiedProperties();
            return EditorGUI.EndChangeCheck();
        }

        protected static void DrawPropertiesExcluding(SerializedObject obj, params string[] propertyToExclude) =>
            DrawProperties(obj, p => !propertyToExclude.Contains(p.name));

        /// <summary>Draws the top-level properties that pass the filter, each with its children.</summary>
        internal static void DrawProperties(SerializedObject obj, Func<SerializedProperty, bool> filter)
        {
            var iterator = obj.GetIterator();
            for (var enterChildren = true; iterator.Next(enterChildren); enterChildren = false)
                if (filter(iterator))
                    EditorGUILayout.PropertyField(iterator, true);
        }

        /// <summary>Draws the target's properties declared on type or its bases (an engine editor's own fields).</summary>
        internal void DrawFieldsOf(Type type)
        {
            serializedObject.Update();
            DrawProperties(serializedObject, p => p.N.Field?.DeclaringType?.IsAssignableFrom(type) == true);
            serializedObject.ApplyModifiedProperties();
        }

        public static Editor CreateEditor(Object targetObject) => CreateEditor(targetObject, null);

        /// <summary>Makes the editor of editorType, else the one whose [CustomEditor] names the target's type or, for child classes, a base of it.</summary>
        public static Editor CreateEditor(Object targetObject, Type editorType)
        {
            editorType ??= EditorTypeFor(targetObject.GetType()) ?? typeof(Editor);
            _creating = targetObject;
            try
            {
                return (Editor)CreateInstance(editorType);
            }
            finally
            {
                _creating = null;
            }
        }

        public static void CreateCachedEditor(Object targetObject, Type editorType, ref Editor previousEditor)
        {
            if (previousEditor != null && previousEditor.target == targetObject &&
                (editorType == null || editorType == previousEditor.GetType()))
                return;
            if (previousEditor != null) DestroyImmediate(previousEditor);
            previousEditor = CreateEditor(targetObject, editorType);
        }

        private static Type EditorTypeFor(Type type)
        {
            var editors = Attributed<CustomEditor>().ToList();
            for (var t = type; t != null; t = t.BaseType)
            {
                var found = editors.FirstOrDefault(e => e.attr.InspectedType == t && (t == type || e.attr.EditorForChildClasses));
                if (found.type != null) return found.type;
            }

            return null;
        }

        private static readonly Dictionary<Assembly, Type[]> Types = new Dictionary<Assembly, Type[]>();

        /// <summary>Classes of the loaded assemblies carrying attribute TAttr.</summary>
        internal static IEnumerable<(Type type, TAttr attr)> Attributed<TAttr>() where TAttr : Attribute
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!Types.TryGetValue(assembly, out var types))
                {
                    try
                    {
                        types = assembly == typeof(Editor).Assembly ||
                                assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(Editor).Assembly.GetName().Name)
                            ? assembly.GetTypes()
                            : Type.EmptyTypes;
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }

                    Types[assembly] = types;
                }

                foreach (var type in types)
                foreach (var attr in type.GetCustomAttributes<TAttr>(false))
                    yield return (type, attr);
            }
        }
    }
}
