using UnityEngine;

namespace VelviNix
{
    /// <summary>
    /// A component that adjusts itself to the device and the screen's aspect ratio.
    /// </summary>
    public interface IResponsiveComponent
    {
        void UpdateResponsiveSettings();
    }

    /// <summary>
    /// Marks a field holding a SettingGroup, drawn by its own property drawer.
    /// </summary>
    public class SettingGroupAttribute : PropertyAttribute
    {
    }
}
