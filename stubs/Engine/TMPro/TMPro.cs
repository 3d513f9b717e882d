// Stand-in for TextMesh Pro's runtime classes (TMP_Text, TextMeshProUGUI, TMP_FontAsset): text, font and material values under TMP's serialized names; nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4, Justified = 0x8, Flush = 0x10, Geometry = 0x20 }
    public enum VerticalAlignmentOptions { Top = 0x100, Middle = 0x200, Bottom = 0x400, Baseline = 0x800, Geometry = 0x1000, Capline = 0x2000 }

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
        [SerializeField] protected HorizontalAlignmentOptions m_HorizontalAlignment = HorizontalAlignmentOptions.Left;
        [SerializeField] protected VerticalAlignmentOptions m_VerticalAlignment = VerticalAlignmentOptions.Top;

        public virtual string text { get => m_text; set => m_text = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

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
