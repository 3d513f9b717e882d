// Stand-in for UnityEditor.BuildTarget: the build platforms named by the editor tools.
namespace UnityEditor
{
    public enum BuildTarget
    {
        StandaloneWindows = 5,
        iOS = 9,
        Android = 13
    }
}
