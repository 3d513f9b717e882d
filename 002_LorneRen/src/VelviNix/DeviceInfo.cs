/*
 * Reports the platform through fixed iOS constants. It flags iPhone X and iPad models by searching
 * the iOS device generation name. It also sorts the screen into one of four aspect-ratio buckets
 * by comparing the long side over the short side against the ascending ratios in ArList.
 */
using System.Linq;
using VelveRia;
using UnityEngine;
using Device = UnityEngine.iOS.Device;

namespace VelviNix
{
    /// <summary> 端末の情報や画面の比率を取得するクラス。 </summary>
    public static class DeviceInfo
    {
        /// <summary> 端末の種類の定義 </summary>
        public const bool IsIOS = true;
        public const bool IsAndroid = false;
            
        /// <summary> iPhoneX 系の端末かどうか </summary>
        public static bool IsIPhoneX => NullUtils.Cached(ref _isIPhoneX, () => Device.generation.ToString().Contains("iPhoneX"));
        private static bool? _isIPhoneX;

        /// <summary> iPad かどうか </summary>
        public static bool IsIPad => NullUtils.Cached(ref _isIPad, () => Device.generation.ToString().Contains("iPad"));
        private static bool? _isIPad;

        /// <summary> Portraitモード か Landscape モードか </summary>
        public static bool PortraitMode => Screen.height > Screen.width;

        /// <summary> Aspect 比の値 </summary>
        public static AspectRatioType AspectRatio
        {
            get => NullUtils.Cached(ref _aspectRatio, () =>
                   {
                       // 縦横を反転算出しているのは、端末固定が多いため。
                       var currentAr = PortraitMode
                                           ? Screen.height / (float) Screen.width
                                           : Screen.width / (float) Screen.height;
                     
                       // Ratios below the first midpoint, 2/3, fall to the first entry, so a
                       // square screen of 1.0 gives _4x3.
                       var prevType = ArList.First().Item1;
                       var prev = 0f;
                       // ArList must stay sorted by ascending ratio for these range checks to
                       // hold.
                       foreach (var (type, ar) in ArList)
                       {
                           // Each step splits the span from the previous ratio to this one at its
                           // midpoint. For example, 16:10 is 1.6, which is below 1.664, the
                           // midpoint of 1.55 and 1.778, so it gives _3x2__16x10.
                           var middle = (prev + ar) / 2f;
                           if (currentAr >= prev && currentAr < middle)
                           {
                               return prevType;
                           }

                           if (currentAr >= middle && currentAr <= ar)
                           {
                               return type;
                           }

                           prevType = type;
                           prev = ar;
                       }
                   
                       // Ratios beyond the last entry, 19.5/9 or about 2.167, get that last type.
                       return prevType;
                   });
        }
        private static AspectRatioType? _aspectRatio;

        /// <summary> 判定用データ </summary>
        private static readonly (AspectRatioType, float)[] ArList =
        {
            (AspectRatioType._4x3, 4f / 3), 
            (AspectRatioType._3x2__16x10, 1.55f), 
            (AspectRatioType._16x9, 16f / 9f), 
            (AspectRatioType._19_5x9, 19.5f / 9f),
        };

        /// <summary> アスペクト比のenum型 </summary>
        public enum AspectRatioType
        {
            _4x3        = 0,
            _3x2__16x10 = 1,
            _16x9       = 2,
            _19_5x9     = 3,
        }
    }
}
