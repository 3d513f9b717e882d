using System;
using System.Collections.Generic;
using System.Linq;
using VelveRia;
using UnityEngine;

namespace LorneRen {
    [Serializable]
    public class ThemeColor : ThemeSlotRef<Color> {
        /// <summary>
        /// On a miss, data is still set to white, but the method returns false.
        /// </summary>
        public override bool TryGet<TItem>(KvDict<TItem, int, Color> source, out Color data)
        {
            if (base.TryGet(source, out data))
                return true;
            
            // Default HTML white
            Debug.Log($"Color {id} not found");
            data = ColorHelper.FromHexString("ffffff");
            return false;
        }
    }

    [CreateAssetMenu(
        fileName = "ThemeDefinition",
        menuName = "Theming/Theme Definition"
    )]
    public sealed partial class ThemeDefinition : SingletonScriptableObject<ThemeDefinition> {
        /// <summary>
        /// Loads the asset from Resources under Theming/ThemeDefinition.
        /// </summary>
        public static ThemeDefinition Instance =>
            LoadResource($"Theming/{nameof(ThemeDefinition)}");

        [Serializable]
        public class SlotDict : KvDict<KvSlot, int, string> {
            public IEnumerable<(int, string)> Tuples =>
                Pairs.Select(i => (i.Id, i.Value));
        }

        public static IEnumerable<(int, string)> ColorSlots =>
            Instance.colors.Tuples;

        public static IEnumerable<(int, string)> SpriteSlots =>
            Instance.sprites.Tuples;

        public static IEnumerable<(int, string)> FontSlots =>
            Instance.fonts.Tuples;

        public static IEnumerable<(int, string)> OldFontSlots =>
            Instance.oldFonts.Tuples;

        #region Data scheme

        // Value is color (can also be grayscale) in hex string
        [SerializeField] private SlotDict colors = new SlotDict();

        // Value is sprite url
        [SerializeField] private SlotDict sprites = new SlotDict();

        // Value is an URL that points to an asset that is not yet defined.
        [SerializeField] private SlotDict fonts = new SlotDict();

        // Value is a file name in the device.
        [SerializeField] private SlotDict oldFonts = new SlotDict();

        #endregion
    }
}
