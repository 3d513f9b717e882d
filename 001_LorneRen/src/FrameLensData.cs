/*
 * Applies a lens material to a set of renderer material slots. Validate passes only when a target
 * is found from ItemTransform and at least one slot reference exists. SetLens writes the same
 * material into every located slot.
 */
using System;
using VelveRia;
using UnityEngine;

public partial class FrameLensData : ItemData {
    #region fields

    [Serializable]
    private struct MaterialReference {
        public MeshRenderer Renderer;
        public int MaterialIndex;

        public void Set(Material material) => Renderer.SetSharedMaterials(material, MaterialIndex);
    }

    #endregion

    #region properties

    public override bool Validate() => LocateTarget(ItemTransform) != null && LocateMaterialReferences().Length > 0;

    #endregion

    #region subroutine

    public void SetLens(Material lens) => LocateMaterialReferences().ForEach(i => i.Set(lens));

    #endregion
}
