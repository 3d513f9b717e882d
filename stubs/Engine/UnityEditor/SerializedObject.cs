// Stand-in for UnityEditor.SerializedObject and SerializedProperty: a copy of an object's fields under Unity's serialization rules, edited by path and written back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// Update reads the target into a tree of Node objects. SerializedProperty edits the node it
    /// finds by path and marks it Dirty. ApplyModifiedProperties writes the tree back into the
    /// target with Build, then reads it again.
    /// </summary>
    public class SerializedObject
    {
        internal Node Root;
        internal readonly Dictionary<string, PropertyDrawer> Drawers = new Dictionary<string, PropertyDrawer>();
        internal readonly HashSet<string> Expanded = new HashSet<string>();

        public SerializedObject(Object obj)
        {
            targetObject = obj;
            Update();
        }

        public Object targetObject { get; }

        /// <summary>Reads the target again; edits not applied are dropped.</summary>
        public void Update() => Root = Node.Read(targetObject);

        public SerializedProperty GetIterator() => new SerializedProperty(this, "");

        public SerializedProperty FindProperty(string propertyPath) =>
            Root.Find(propertyPath) == null ? null : new SerializedProperty(this, propertyPath);

        /// <summary>After an edit, writes all the properties into the target (as Unity does); false when nothing was edited.</summary>
        public bool ApplyModifiedProperties()
        {
            if (!Root.Changed) return false;
            Node.Build(Root, targetObject);
            Update();
            return true;
        }

        /// <summary>
        /// This stub records no undo, so it does exactly what ApplyModifiedProperties does. In
        /// Unity, only ApplyModifiedProperties registers an undo step.
        /// </summary>
        public bool ApplyModifiedPropertiesWithoutUndo() => ApplyModifiedProperties();
    }

    public class SerializedProperty
    {
        internal SerializedProperty(SerializedObject serializedObject, string propertyPath)
        {
            this.serializedObject = serializedObject;
            this.propertyPath = propertyPath;
        }

        public SerializedObject serializedObject { get; }
        public string propertyPath { get; private set; }

        internal Node N => serializedObject.Root.Find(propertyPath);

        public string name => N.Name;
        public string displayName => Nicify(N.Name);

        public bool isExpanded
        {
            get => serializedObject.Expanded.Contains(propertyPath);
            set
            {
                if (value) serializedObject.Expanded.Add(propertyPath);
                else serializedObject.Expanded.Remove(propertyPath);
            }
        }

        public SerializedProperty FindPropertyRelative(string relativePropertyPath) =>
            serializedObject.FindProperty(propertyPath + "." + relativePropertyPath);

        /// <summary>Moves to the next property in depth-first order, into this one's children when enterChildren.</summary>
        public bool Next(bool enterChildren)
        {
            // Arrays here have only their elements as children. So this never stops at the Array
            // and Array.size properties that Unity's iterator visits before the elements.
            var n = N;
            Node next = null;
            if ((enterChildren || n.Parent == null) && n.Kids?.Count > 0) next = n.Kids[0];
            for (var c = n; next == null && c.Parent != null; c = c.Parent)
            {
                var i = c.Parent.Kids.IndexOf(c);
                if (i + 1 < c.Parent.Kids.Count) next = c.Parent.Kids[i + 1];
            }

            if (next == null) return false;
            propertyPath = next.Path;
            return true;
        }

        public int arraySize
        {
            get => N.Kids.Count;
            set
            {
                var n = N;
                if (n.Kids.Count == value) return;
                while (n.Kids.Count > value) n.Kids.RemoveAt(n.Kids.Count - 1);
                while (n.Kids.Count < value) n.Insert(n.Kids.Count);
                n.Dirty = true;
            }
        }

        public SerializedProperty GetArrayElementAtIndex(int index) =>
            new SerializedProperty(serializedObject, propertyPath + ".Array.data[" + index + "]");

        /// <summary>Inserts a copy of the element at index (of the last one at the end).</summary>
        public void InsertArrayElementAtIndex(int index) => N.Insert(index);

        public void DeleteArrayElementAtIndex(int index)
        {
            var n = N;
            n.Kids.RemoveAt(index);
            n.Renumber();
            n.Dirty = true;
        }

        public int intValue
        {
            get => Convert.ToInt32(N.Value);
            set => Set(value);
        }

        public float floatValue
        {
            get => Convert.ToSingle(N.Value);
            set => Set(value);
        }

        public bool boolValue
        {
            get => (bool)N.Value;
            set => Set(value);
        }

        public string stringValue
        {
            get => (string)N.Value;
            set => Set(value);
        }

        public int enumValueIndex
        {
            get => Array.IndexOf(Enum.GetValues(N.Type), N.Value);
            set => Set(Enum.GetValues(N.Type).GetValue(value));
        }

        public Object objectReferenceValue
        {
            get => N.Value as Object == null ? null : (Object)N.Value;
            set => Set(value);
        }

        internal void Set(object value)
        {
            var n = N;
            value = Coerce(value);
            if (Equals(n.Value, value)) return;
            n.Value = value;
            n.Dirty = true;
        }

        /// <summary>The value converted to the property's type; a UnityEngine.Object of another type is refused.</summary>
        internal object Coerce(object value)
        {
            var type = N.Type;
            if (value is Object && !type.IsInstanceOfType(value)) return N.Value;
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (!type.IsEnum) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
        }

        /// <summary>Unity's display name: no m_ or _ prefix, words split at capitals, elements as "Element i".</summary>
        internal static string Nicify(string name)
        {
            if (name.StartsWith("data[")) return "Element " + name[5..^1];
            if (name.StartsWith("m_")) name = name[2..];
            else if (name.StartsWith("_")) name = name[1..];
            var text = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) ||
                                                 (char.IsUpper(name[i - 1]) && i + 1 < name.Length && char.IsLower(name[i + 1]))))
                    text.Append(' ');
                text.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }

            return text.ToString();
        }
    }

    /// <summary>One serialized value: a leaf holding its value, or a class/struct (fields) or array/List (elements) holding children.</summary>
    internal class Node
    {
        internal string Name;
        internal Type Type;
        internal FieldInfo Field;
        internal object Value;
        internal List<Node> Kids;
        internal Node Parent;
        internal bool IsArray, Dirty;

        private static readonly Type[] EngineBases =
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        internal bool Changed => Dirty || Kids != null && Kids.Any(k => k.Changed);

        internal string Path => Parent?.Parent == null ? Name : Parent.Path + (Parent.IsArray ? ".Array." : ".") + Name;

        internal static Node Read(Object target)
        {
            var root = Make("", target.GetType(), null, target, -1);
            // The m_Script property added here has no value and no field, so Build never writes
            // it. In Unity it refers to the object's script asset.
            if (target is MonoBehaviour || target is ScriptableObject)
                root.Kids.Insert(0, new Node { Name = "m_Script", Type = typeof(Object), Parent = root });
            return root;
        }

        private static Node Make(string name, Type type, FieldInfo field, object value, int depth)
        {
            var n = new Node { Name = name, Type = type, Field = field, Value = value };
            var element = ElementType(type);
            if (element != null)
            {
                n.IsArray = true;
                n.Kids = new List<Node>();
                foreach (var item in (IEnumerable)value ?? Array.Empty<object>())
                    n.Add(Make("", element, field, item, depth + 1), n.Kids.Count);
            }
            else if (depth < 0 || !IsLeaf(type) && depth < 10)
            {
                n.Value ??= Create(type);
                n.Kids = new List<Node>();
                foreach (var f in Fields(type))
                    n.Add(Make(f.Name, f.FieldType, f, f.GetValue(n.Value), depth + 1), n.Kids.Count);
            }

            return n;
        }

        private void Add(Node kid, int index)
        {
            kid.Parent = this;
            Kids.Insert(index, kid);
            if (IsArray) Renumber();
        }

        internal void Renumber()
        {
            for (var i = 0; i < Kids.Count; i++) Kids[i].Name = "data[" + i + "]";
        }

        internal void Insert(int index)
        {
            var source = Kids.Count == 0 ? null : Kids[Math.Min(index, Kids.Count - 1)];
            var element = ElementType(Type);
            var copy = source != null ? source.Clone() : Make("", element, Field, DefaultOf(element), 1);
            Add(copy, index);
            Dirty = true;
        }

        private Node Clone()
        {
            var c = (Node)MemberwiseClone();
            if (Kids == null) return c;
            if (!IsArray) c.Value = null;
            c.Kids = new List<Node>();
            foreach (var k in Kids) c.Add(k.Clone(), c.Kids.Count);
            return c;
        }

        internal Node Find(string path)
        {
            var n = this;
            if (path == "") return n;
            foreach (var part in path.Split('.'))
            {
                if (part == "Array" && n.IsArray) continue;
                n = n.Kids?.FirstOrDefault(k => k.Name == part);
                if (n == null) return null;
            }

            return n;
        }

        /// <summary>Writes this node into cur (or a new value) and returns it.</summary>
        internal static object Build(Node n, object cur)
        {
            if (n.Kids == null) return n.Value;
            if (n.IsArray)
            {
                var items = n.Kids.Select(k => Build(k, k.Value)).ToArray();
                if (n.Type.IsArray)
                {
                    var array = Array.CreateInstance(n.Type.GetElementType(), items.Length);
                    items.CopyTo(array, 0);
                    return array;
                }

                var list = cur as IList ?? (IList)Activator.CreateInstance(n.Type);
                list.Clear();
                foreach (var item in items) list.Add(item);
                return list;
            }

            var obj = cur ?? n.Value ?? Create(n.Type);
            foreach (var k in n.Kids.Where(k => k.Field != null))
                k.Field.SetValue(obj, Build(k, k.Field.GetValue(obj)));
            return obj;
        }

        private static object Create(Type type) =>
            type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        private static object DefaultOf(Type type) =>
            type == typeof(string) ? "" : type.IsValueType ? Activator.CreateInstance(type) : null;

        private static Type ElementType(Type type) =>
            type.IsArray ? type.GetElementType()
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0]
            : null;

        private static bool IsLeaf(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) ||
            type.IsValueType && type.Namespace == "UnityEngine";

        /// <summary>The serialized fields, leaving out the engine base classes' hidden ones (m_Enabled...).</summary>
        private static IEnumerable<FieldInfo> Fields(Type type) => Serializer.Fields(type).Where(f => !EngineBases.Contains(f.DeclaringType));
    }
}
