// Stand-in for UnityEngine.iOS.Device: the device generation the host sets.
using UnityEngine.StandIn;

namespace UnityEngine.iOS
{
    public enum DeviceGeneration
    {
        Unknown, iPhone7, iPhone8, iPhoneX, iPhoneXS, iPhoneXSMax, iPhoneXR, iPhone11, iPhone11Pro, iPhone12, iPhone13,
        iPad6Gen, iPad7Gen, iPadAir3Gen, iPadPro11Inch, iPadPro3Gen,
    }

    public static class Device
    {
        public static DeviceGeneration generation => Host.DeviceGeneration;
    }
}
