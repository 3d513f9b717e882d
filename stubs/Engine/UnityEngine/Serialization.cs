// Stand-in for Unity's serializer rules and its message dispatch: which fields Unity serializes and copies, and how messages are found.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity's serialization rules, shared by Instantiate and the editor stand-in: a field is serialized
    /// when it is public or [SerializeField], not static, readonly or [NonSerialized], and of a type Unity
    /// serializes (primitives, strings, enums, Unity objects, [Serializable] types, arrays and lists of those).
    /// </summary>
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The serialized fields of a type, base classes' first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var fields))
                    return fields;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)));
                return s_Fields[type] = list.ToArray();
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }

        internal static void CopyFields(object from, object to, Func<Object, Object> remap)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), remap));
        }

        /// <summary>A copy by value as Unity's serializer makes it; object references go through remap.</summary>
        internal static object CopyValue(object value, Func<Object, Object> remap)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return remap(o);
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), remap), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l)
                        list.Add(CopyValue(item, remap));
                    return list;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType && type.Namespace == "UnityEngine")
                return value;
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, remap);
            return copy;
        }
    }

    /// <summary>Finds Unity messages (Awake, Update ...) by name, public or not, as Unity does, and sends them.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (s_Methods.TryGetValue((type, name, argCount), out var method))
                return method;
            for (Type t = type; method == null && t != null && t != typeof(Object); t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethod);
            return s_Methods[(type, name, argCount)] = method;
        }

        /// <summary>Calls the message if the object has it; an exception is logged, as Unity does, and null returned.</summary>
        internal static object Send(object target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
