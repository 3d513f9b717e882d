/*
 * Asset pairing a TMP font with an optional material override.
 */
using Newtonsoft.Json;
using TMPro;
using VelveRia;
using UnityEngine;

namespace LorneRen
{
    [CreateAssetMenu(fileName = "ThemeTMPFont", menuName = "Theming/Theme Items/Theme TMP Font")]
    public class ThemeFontItem : ScriptableObject
    {
        [SerializeField] private TMP_FontAsset _font;
        [SerializeField] private Material _material;

        public TMP_FontAsset Font => _font;
        /// <summary>
        /// When no material is assigned, the font's own material is used.
        /// </summary>
        public Material Material => _material == null ? _font.material : _material;
    }
}
