// Stand-in host side of Unity's immediate-mode GUI: clicks and edits queued by label for the next GUI pass, and a record of what was drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class GUIHost
    {
        /// <summary>One drawn control: its kind (Button, Label, HelpBox, PropertyField, Popup...), label, value and whether it was enabled.</summary>
        public record Drawn(string Kind, string Label, object Value, bool Enabled, string[] Options = null);

        public static readonly List<Drawn> Log = new List<Drawn>();
        private static readonly List<(bool click, string label, object value)> Queue = new List<(bool, string, object)>();
        private static string _prefix;

        /// <summary>The next enabled button with this label reports a click.</summary>
        public static void Click(string label) => Queue.Add((true, label, null));

        /// <summary>The next enabled field with this label ("" for an unlabelled one) takes this value.</summary>
        public static void Set(string label, object value) => Queue.Add((false, label, value));

        public static void Clear()
        {
            Log.Clear();
            Queue.Clear();
            _prefix = null;
        }

        internal static void Prefix(string label) => _prefix = label;

        internal static void Draw(string kind, string label, object value = null, string[] options = null)
        {
            if (string.IsNullOrEmpty(label)) label = _prefix ?? "";
            _prefix = null;
            Log.Add(new Drawn(kind, label, value, GUI.enabled, options));
        }

        internal static bool Button(string label)
        {
            Draw("Button", label);
            return Take(true, label, out _);
        }

        /// <summary>Draws a field; a queued edit for its label replaces the value (converted by convert) and marks GUI.changed.</summary>
        internal static T Field<T>(string kind, string label, T value, Func<object, T> convert, string[] options = null)
        {
            Draw(kind, label, value, options);
            var drawn = Log[^1];
            if (!Take(false, drawn.Label, out var input)) return value;
            var result = convert(input);
            if (!Equals(result, value)) GUI.changed = true;
            Log[^1] = drawn with { Value = result };
            return result;
        }

        private static bool Take(bool click, string label, out object value)
        {
            value = null;
            if (!GUI.enabled) return false;
            var i = Queue.FindIndex(q => q.click == click && q.label == label);
            if (i < 0) return false;
            value = Queue[i].value;
            Queue.RemoveAt(i);
            return true;
        }
    }
}
