using UnityEngine.UI;

namespace VelveRia
{
    /// <summary>
    /// An invisible Graphic: it draws nothing and only catches raycasts.
    /// </summary>
    public class RaycastTarget : Graphic
    {
    }
}
