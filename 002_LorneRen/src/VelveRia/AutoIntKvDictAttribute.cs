using UnityEngine;

namespace VelveRia
{
    /// <summary>
    /// Marks an int-keyed KvDict whose new items get the first unused id.
    /// </summary>
    public class AutoIntKvDictAttribute : PropertyAttribute
    {
    }
}
