/*
 * Puts one given lens material into chosen material slots of one or more mesh renderers. Validate
 * passes only when there is at least one reference and each one points at an existing slot.
 */
using System.Linq;
using UnityEngine;

public class FrameLensData : ItemData
{
    [SerializeField]
    private MaterialReference[] _materialReferences;

    public override bool Validate()
        => _materialReferences != null
        && _materialReferences.Any()
        && _materialReferences.All(mr => mr.Renderer != null
            && mr.MaterialIndex >= 0
            && mr.MaterialIndex < mr.Renderer.sharedMaterials.Length
            )
        ;

    public void SetLens(Material lens)
    {
        foreach (MaterialReference materialReference in _materialReferences)
            materialReference.Set(lens);
    }

    [System.Serializable]
    private struct MaterialReference
    {
        public MeshRenderer Renderer;
        public int MaterialIndex;

        public void Set(Material material)
        {
            // sharedMaterials returns a copy of the array, so the slot is changed on that copy and
            // the whole array is assigned back. Writing into the returned array alone would not
            // reach the renderer.
            Material[] sharedMaterials = Renderer.sharedMaterials;
            sharedMaterials[MaterialIndex] = material;
            Renderer.sharedMaterials = sharedMaterials;
        }
    }
}
