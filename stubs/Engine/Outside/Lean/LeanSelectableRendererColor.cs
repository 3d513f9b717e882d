// Stand-in for Lean.Common.LeanSelectableRendererColor (outside code): a component that colours its GameObject's renderer while enabled.
using UnityEngine;

namespace Lean.Common
{
    public class LeanSelectableRendererColor : MonoBehaviour
    {
        [SerializeField] private Color color = Color.white;

        /// <summary>The colour given to the renderer's "_Color" through its property block.</summary>
        public Color Color
        {
            get => color;
            set
            {
                color = value;
                UpdateColor();
            }
        }

        protected virtual void OnEnable() => UpdateColor();

        void UpdateColor()
        {
            var renderer = GetComponent<Renderer>();
            if (!isActiveAndEnabled || renderer == null) return;
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            block.SetColor("_Color", color);
            renderer.SetPropertyBlock(block);
        }
    }
}
