using TMPro;
using UnityEngine;

// This is required because fantastic TMP can only use one material at a time.
namespace LorneRen {
    [CreateAssetMenu(fileName = "ThemeTMPFont", menuName = "Theming/Theme Items/Theme TMP Font")]
    public class ThemeFontItem : ScriptableObject {
        public TMP_FontAsset Font => data != null ? data.Font : null;
        public Material Material => data != null ? data.Material : null;

        [SerializeField] private TMP_Font data;
    }
}
