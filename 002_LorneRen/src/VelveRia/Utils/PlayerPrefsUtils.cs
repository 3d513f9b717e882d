/*
 * Wraps PlayerPrefs reads so that a missing key gives null instead of a silent default. Overloads
 * taking a default use it only when the key is absent. Booleans are stored as the ints 1 or 0.
 */
using System;
using UnityEngine;

namespace VelveRia.Utils
{
    /// <summary>
    /// PlayerPrefsのGetメソッドはdefaultValueが必須であり、
    /// 引数で指定したデフォルト値を利用すると、細かい挙動や実装を知らないと
    /// 誤った利用方法をしてしまう。
    /// それを防ぐ手段として定義。
    /// </summary>
    public static class PlayerPrefsUtils
    {
        public static float? GetFloat(string key)
        {
            return GetData<float>(key,PlayerPrefs.GetFloat);
        }

        public static float GetFloat(string key,float @default)
        {
            var value = GetFloat(key);
            // A stored 0 still wins over @default, because only an absent key gives null.
            return value == null ? @default : value.Value;
        }

        /// <summary>
        /// キーが存在しない場合はnullを返す
        /// </summary>
        public static bool? GetBool(string key)
        {
            // Any nonzero stored int reads as true, so a stored 2 also gives true.
            return GetData(key,(intKey)=>PlayerPrefs.GetInt(intKey) != 0);
        }

        public static bool GetBool(string key, bool @default)
        {
            var value = GetBool(key);
            return value == null ? @default : value.Value;
        }

        public static void SetBool(string key,bool value)
        {
            PlayerPrefs.SetInt(key,value ? 1 : 0);
        }
        
        private static T? GetData<T>(string key,Func<string,T> getter)
            where T : struct
        {
            // This check is what lets a stored 0 or false be told apart from a missing key.
            if (!PlayerPrefs.HasKey(key))
            {
                return null;
            }

            return getter(key);
        }
    }
}
