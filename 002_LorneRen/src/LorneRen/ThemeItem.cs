/*
 * Slot-reference types for each kind of theme data; only the color reference adds behavior.
 */
using System;
using UnityEngine;

namespace LorneRen
{
    [Serializable]
    public class ThemeColor : ThemeSlotRef<Color>
    {
        [SerializeField] private float _alpha = 1;
        public override bool TryGet<TSource>(VelveRia.KvDict<TSource, int, Color> source, out Color data) {
            // The stored alpha replaces the looked-up alpha whether or not the lookup succeeded,
            // so an alpha of 0.5 turns opaque red into half-transparent red.
            var ret = base.TryGet(source, out data);
            data = new Color(data.r, data.g, data.b, _alpha);
            return ret;
        }
    }

    [Serializable]
    public class ThemeFont : ThemeSlotRef<ThemeFontItem>
    {
    }

    [Serializable]
    public class ThemeOldFont : ThemeSlotRef<Font>
    {
    }

    [Serializable]
    public class ThemeSprite : ThemeSlotRef<Sprite>
    {
    }
}
