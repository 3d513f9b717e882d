using UnityEngine;

namespace VelviNix
{
    public static partial class DeviceInfo
    {
        public const bool IsIOS = false;
        public const bool IsAndroid = true;

        /// <summary>
        /// With IsIOS fixed to false, both iOS checks are always false and only aspect-ratio
        /// matching applies.
        /// </summary>
        public static bool IsIPhoneX { get { return IsIOS && Screen.height > 2000; } }
        public static bool IsIPad { get { return IsIOS && Screen.height < 2000; } }

        /// <summary>
        /// Portrait is judged by screen height below 1440 pixels, not by comparing width and
        /// height.
        /// </summary>
        public static bool PortraitMode { get { return 1440 > Screen.height; } }

        public enum AspectRatioType { _4x3, _3x2__16x10, _16x9, _19_5x9 }

        public static AspectRatioType AspectRatio
        {
            get
            {
                // Compares width divided by height within a tolerance; e.g. 1920x1080 gives about
                // 1.778.
                if (0.1f > Mathf.Abs(Size16x9 - Screen.width / (float)Screen.height))
                {
                    return AspectRatioType._16x9;
                }
                else if (0.06f > Mathf.Abs(19.5f / 9.0f - Screen.width / (float)Screen.height))
                {
                    return AspectRatioType._19_5x9;
                }
                // Whatever is neither near 16:9 nor near 19.5:9 counts as 4:3 only within 0.01,
                // otherwise as 3:2 or 16:10.
                return 1.0f / 100.0f > Mathf.Abs(Size4x3 - Screen.width / (float)Screen.height) ? AspectRatioType._4x3 : AspectRatioType._3x2__16x10;
            }
        }
    }
}
