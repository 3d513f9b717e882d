/*
 * Root of a theme that looks up colors, sprites and fonts by slot reference in dictionary
 * components on its own object or its children. Each Try method passes to TryGet with the matching
 * dictionary type, and the plain getters return default or null when the lookup fails.
 * GetOrAddDictDef makes sure a given dictionary component exists on this object.
 */
using TMPro;
using VelveRia;
using UnityEngine;

namespace LorneRen
{
    public class Theme : MonoBehaviour
    {
        #region Helpers

        public bool TryColor(ThemeColor color, out Color data)
            => TryGet<Color, ThemeColors, ThemeColor>(color, out data);

        /// <summary>
        /// A missing color yields default, which is transparent black with all channels at 0.
        /// </summary>
        public Color Color(ThemeColor color)
            => TryColor(color, out var data) ? data : default;

        public bool TrySprite(ThemeSprite sprite, out Sprite data)
            => TryGet<Sprite, ThemeSprites, ThemeSprite>(sprite, out data);

        public Sprite Sprite(ThemeSprite sprite)
            => TrySprite(sprite, out var data) ? data : null;

        public bool TryFont(ThemeFont font, out ThemeFontItem data)
            => TryGet<ThemeFontItem, ThemeFonts, ThemeFont>(font, out data);

        public ThemeFontItem Font(ThemeFont font)
            => TryFont(font, out var data) ? data : null;

        public bool TryOldFont(ThemeOldFont oldFont, out Font data)
            => TryGet<Font, ThemeOldFonts, ThemeOldFont>(oldFont, out data);

        public Font OldFont(ThemeOldFont oldFont)
            => TryOldFont(oldFont, out var data) ? data : null;

        public TDictDef GetOrAddDictDef<TDictDef>() where TDictDef : ThemeDictDef, new()
        {
            // Looks only on this object, unlike TryGet, which also searches children.
            if (!TryGetComponent<TDictDef>(out var def))
            {
                def = gameObject.AddComponent<TDictDef>();
            }

            return def;
        }

        protected bool TryGet<TData, TDict, TSlotRef>(TSlotRef slotRef, out TData data)
            where TDict : ThemeDictDef<TData, TSlotRef>
            where TSlotRef : ThemeSlotRef<TData>
        {
            data = default;

            // Unity's overloaded equality makes this true for a destroyed Theme, so lookups on it
            // return false instead of throwing.
            if (this == null)
            {
                return false;
            }

            // The first matching dictionary found on this object or its children answers; any
            // others are ignored.
            var def = GetComponentInChildren<TDict>();

            return def != null && def.TryGet(slotRef, out data);
        }

        #endregion
    }
}
