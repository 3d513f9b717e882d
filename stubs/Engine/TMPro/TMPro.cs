// Stand-in for TextMesh Pro's runtime classes (TMP_Text, TextMeshProUGUI, TMP_FontAsset): text, font and material values under TMP's serialized names; nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
    }

    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get => m_text; set => m_text = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }

        /// <summary>Setting a font also takes the font's own material, as TMP does.</summary>
        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set
            {
                m_fontAsset = value;
                if (value != null) m_sharedMaterial = value.material;
            }
        }

        public Material fontMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public Material[] fontSharedMaterials { get => new[] { m_sharedMaterial }; set => m_sharedMaterial = value.Length > 0 ? value[0] : null; }
        public override Material material { get => m_sharedMaterial; set => m_sharedMaterial = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
