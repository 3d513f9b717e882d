using UnityEngine;

public partial class FaceOffset {
    /// <summary>
    /// The renderer's current block, so each setter keeps the values the others wrote.
    /// </summary>
    private MaterialPropertyBlock PropertyBlock() {
        var block = new MaterialPropertyBlock();
        Renderer.GetPropertyBlock(block);
        return block;
    }
}
