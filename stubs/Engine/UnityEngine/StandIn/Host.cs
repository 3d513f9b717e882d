// Stand-in for the Unity player loop: the host program steps frames and sets what the engine reads (screen, platform, paths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.iOS;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();

        /// <summary>Raised at the end of each frame (the editor's update and coroutines run here).</summary>
        public static event Action FrameEnded;

        /// <summary>Every message logged through Debug since the last Reset.</summary>
        public static readonly List<(LogType Type, string Message)> Log = new List<(LogType, string)>();

        public static bool IsPlaying { get; set; } = true;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "LorneRen", "PersistentData");
        public static string TemporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "LorneRen", "TemporaryCache");
        public static DeviceGeneration DeviceGeneration { get; set; } = DeviceGeneration.Unknown;

        internal static int ScreenWidth = 1080, ScreenHeight = 1920;

        public static void SetScreen(int width, int height)
        {
            ScreenWidth = width;
            ScreenHeight = height;
        }

        /// <summary>
        /// One frame: Start for newly enabled behaviours, Update, the coroutines that may resume, LateUpdate,
        /// the objects Destroy was called on, then FrameEnded.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.Started && mb.EnableSent && !mb.IsDestroyed)
                {
                    mb.MarkStarted();
                    if (Messages.Send(mb, "Start") is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
            Send("Update");
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.m_Owner.IsDestroyed) c.m_Done = true;
                if (c.Ready) c.Step();
            }
            Coroutines.RemoveAll(c => c.m_Done);
            Send("LateUpdate");
            while (PendingDestroy.Count > 0)
            {
                Object[] doomed = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in doomed)
                    Object.DestroyImmediate(o);
            }
            FrameEnded?.Invoke();
        }

        static MonoBehaviour[] Behaviours() => Object.Live.OfType<MonoBehaviour>().ToArray();

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.Started && mb.EnableSent && !mb.IsDestroyed)
                    Messages.Send(mb, message);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Frame();
        }

        /// <summary>Steps frames, sleeping about 1 ms between them so real I/O can finish, until done() or maxFrames.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame();
                Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>Sends OnApplicationFocus to the active behaviours, as when the application loses or regains focus.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.EnableSent && !mb.IsDestroyed)
                    Messages.Send(mb, "OnApplicationFocus", hasFocus);
        }

        /// <summary>
        /// Drops every object (they compare equal to null from now on), scene, coroutine, PlayerPrefs entry and
        /// log entry, and makes one new empty active scene. The settable values above are kept.
        /// </summary>
        public static void Reset()
        {
            foreach (Object o in Object.Live)
                o.MarkDestroyed();
            Object.Live.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            PlayerPrefs.DeleteAll();
            SceneManager.Reset();
            Log.Clear();
        }
    }
}
