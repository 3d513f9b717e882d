// Stand-in for UnityEngine.Application, Screen, Debug and PlayerPrefs: host-set values, a console log, preferences in memory.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => Host.IsPlaying;
        public static RuntimePlatform platform => Host.Platform;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string temporaryCachePath => Host.TemporaryCachePath;

        internal static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message?.ToString() ?? "Null";
            Host.Log.Add((type, text));
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine($"[{type}] {text}");
            logMessageReceived?.Invoke(text, stackTrace, type);
        }
    }

    public static class Screen
    {
        public static int width => Host.ScreenWidth;
        public static int height => Host.ScreenHeight;
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Write(LogType.Log, message);
        public static void LogWarning(object message) => Application.Write(LogType.Warning, message);
        public static void LogError(object message) => Application.Write(LogType.Error, message);
        public static void LogException(Exception exception) => Application.Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace);

        public static void Assert(bool condition)
        {
            if (!condition) Application.Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Application.Write(LogType.Assert, message);
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteAll() => s_Values.Clear();

        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static void SetFloat(string key, float value) => s_Values[key] = value;

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
    }
}
