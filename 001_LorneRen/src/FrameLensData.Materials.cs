using System;
using System.Linq;
using UnityEngine;

public partial class FrameLensData {
    [SerializeField] private MaterialReference[] _materialReferences;

    /// <summary>
    /// Every material slot under the item whose material is named as a lens. They are found once
    /// and kept, since SetLens replaces those materials.
    /// </summary>
    private MaterialReference[] LocateMaterialReferences() => _materialReferences is { Length: > 0 }
        ? _materialReferences
        : _materialReferences = ItemTransform.GetComponentsInChildren<MeshRenderer>()
            .SelectMany(r => r.sharedMaterials.Select((m, i) => (m, i))
                .Where(s => s.m != null && s.m.name.Contains("Lens", StringComparison.OrdinalIgnoreCase))
                .Select(s => new MaterialReference { Renderer = r, MaterialIndex = s.i }))
            .ToArray();
}
