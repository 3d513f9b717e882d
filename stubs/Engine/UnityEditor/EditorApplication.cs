// Stand-in for UnityEditor.EditorApplication: update runs at the end of every frame of the host loop.
using UnityEngine.StandIn;

namespace UnityEditor
{
    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction update;

        static EditorApplication() => Host.FrameEnded += () => update?.Invoke();
    }
}
