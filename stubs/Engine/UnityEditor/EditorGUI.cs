// Stand-in for UnityEditor.EditorGUI, EditorGUILayout, EditorStyles and MessageType: inspector controls that report to StandIn.GUIHost and return the values it hands in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// Inspector controls report each draw to GUIHost and return the value GUIHost hands back,
    /// converted for the control. MessageType here lacks Unity's None and Warning values.
    /// </summary>
    public enum MessageType
    {
        Info = 1,
        Error = 3
    }

    public static class EditorStyles
    {
        public static GUIStyle boldLabel { get; } = new GUIStyle { name = "BoldLabel" };
    }

    public static class EditorGUI
    {
        internal const float LineHeight = 18;
        private static readonly Stack<bool> Changes = new Stack<bool>();

        public static int indentLevel { get; set; }

        public static void BeginChangeCheck()
        {
            Changes.Push(GUI.changed);
            GUI.changed = false;
        }

        public static bool EndChangeCheck()
        {
            var changed = GUI.changed;
            GUI.changed |= Changes.Pop();
            return changed;
        }

        public static void LabelField(Rect position, string label) => GUIHost.Draw("Label", label);
        public static void LabelField(Rect position, GUIContent label) => GUIHost.Draw("Label", label.text);

        /// <summary>Labels the next control drawn; returns the rest of the row for it.</summary>
        public static Rect PrefixLabel(Rect position, GUIContent label)
        {
            GUIHost.Prefix(label.text);
            return position;
        }

        public static int IntField(Rect position, int value) => GUIHost.Field("IntField", "", value, Convert.ToInt32);

        public static float Slider(Rect position, float value, float leftValue, float rightValue) =>
            GUIHost.Field("Slider", "", value, v => Mathf.Clamp(Convert.ToSingle(v), leftValue, rightValue));

        public static int Popup(Rect position, int selectedIndex, string[] displayedOptions) =>
            GUIHost.Field("Popup", "", selectedIndex, v => v is string s ? Array.IndexOf(displayedOptions, s) : Convert.ToInt32(v),
                          displayedOptions);

        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick) =>
            GUIHost.Field("Foldout", content.text, foldout, Convert.ToBoolean);

        public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects) =>
            ObjectField("", obj, objType, allowSceneObjects);

        /// <summary>Takes an object of objType; with allowSceneObjects false, only one that is not in a scene.</summary>
        internal static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects) =>
            GUIHost.Field("ObjectField", label, obj,
                          v => v == null || v is Object o && objType.IsInstanceOfType(o) && (allowSceneObjects || !AssetDatabase.InScene(o))
                              ? (Object)v
                              : obj);

        public static bool PropertyField(Rect position, SerializedProperty property, bool includeChildren = false) =>
            PropertyField(position, property, null, includeChildren);

        /// <summary>The property's drawer, else a field for a value, else a foldout with the children when expanded and includeChildren.</summary>
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label, bool includeChildren = false)
        {
            label ??= new GUIContent(property.displayName);
            var drawer = PropertyDrawer.For(property);
            if (drawer != null)
            {
                drawer.OnGUI(position, property, label);
                return false;
            }

            var n = property.N;
            if (n.Kids == null)
            {
                property.Set(GUIHost.Field("PropertyField", label.text, n.Value, property.Coerce));
                return false;
            }

            property.isExpanded = Foldout(position, property.isExpanded, label, true);
            if (!includeChildren || !property.isExpanded) return property.isExpanded;
            indentLevel++;
            foreach (var kid in n.Kids.ToList())
                PropertyField(position, new SerializedProperty(property.serializedObject, kid.Path), null, true);
            indentLevel--;
            return false;
        }

        /// <summary>
        /// Without a drawer, this gives one line even for an expanded property with children, where
        /// Unity adds the children's heights.
        /// </summary>
        public static float GetPropertyHeight(SerializedProperty property) =>
            PropertyDrawer.For(property)?.GetPropertyHeight(property, new GUIContent(property.displayName)) ?? LineHeight;
    }

    public static class EditorGUILayout
    {
        private static float _y;

        public static Rect GetControlRect(params GUILayoutOption[] options) => new Rect(0, _y += EditorGUI.LineHeight, 300, EditorGUI.LineHeight);

        /// <summary>
        /// Adds no gap here, unlike Unity, which leaves a small space in the layout.
        /// </summary>
        public static void Space() { }

        public static void LabelField(string label, params GUILayoutOption[] options) => GUIHost.Draw("Label", label);
        /// <summary>
        /// The style is ignored here, while Unity draws the label with it.
        /// </summary>
        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options) => GUIHost.Draw("Label", label);

        public static void HelpBox(string message, MessageType type) => GUIHost.Draw("HelpBox", message, type);

        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick) =>
            EditorGUI.Foldout(GetControlRect(), foldout, new GUIContent(content), toggleOnLabelClick);

        public static bool BeginFoldoutHeaderGroup(bool foldout, string content) => Foldout(foldout, content, true);
        public static void EndFoldoutHeaderGroup() { }

        public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] options) =>
            GUIHost.Field("Toggle", label, value, Convert.ToBoolean);

        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) =>
            EditorGUI.ObjectField(label, obj, objType, allowSceneObjects);

        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) =>
            EditorGUI.PropertyField(GetControlRect(), property, null, false);

        public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) =>
            EditorGUI.PropertyField(GetControlRect(), property, null, includeChildren);

        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) =>
            EditorGUI.PropertyField(GetControlRect(), property, label, false);
    }
}
