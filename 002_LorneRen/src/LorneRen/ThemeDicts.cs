/*
 * Declares the four concrete theme dictionaries for colors, TMP fonts, legacy Font assets and
 * sprites. Each closes the generic base with its own slot-reference type and nested non-generic
 * item and dictionary classes, which give the serialized items field a concrete type.
 */
using VelveRia;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace LorneRen
{
    // Colors
    public class ThemeColors : ThemeDictDef<ThemeColors.KvItem, ThemeColor, Color, ThemeColors.Dict>
    {
        [System.Serializable] public class KvItem : AbstractItem { }

        /// <summary>
        /// Dict fills the TDict parameter, which must derive from the base's AbstractDict and have
        /// a parameterless constructor.
        /// </summary>
        [System.Serializable] public class Dict : AbstractDict {}
    }

    // TMP Fonts
    public class ThemeFonts : ThemeDictDef<ThemeFonts.KvItem, ThemeFont, ThemeFontItem, ThemeFonts.Dict>
    {
        [System.Serializable] public class KvItem : AbstractItem { }

        [System.Serializable] public class Dict : AbstractDict {}
    }

    // Old Fonts
    public class ThemeOldFonts : ThemeDictDef<ThemeOldFonts.KvItem, ThemeOldFont, Font, ThemeOldFonts.Dict>
    {
        [System.Serializable] public class KvItem : AbstractItem { }

        [System.Serializable] public class Dict : AbstractDict {}
    }

    // Theme-based Asset References
    public class ThemeSprites : ThemeDictDef<ThemeSprites.KvItem, ThemeSprite, Sprite, ThemeSprites.Dict>
    {
        [System.Serializable] public class KvItem : AbstractItem { }

        [System.Serializable] public class Dict : AbstractDict {}
    }
}
