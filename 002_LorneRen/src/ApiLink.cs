/*
 * Asset linking the face-offset and thumbnail prefabs with a GLB tool path.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "LensonAPI/API Link")]
public class ApiLink : ScriptableObject
{
    public FaceOffset OffsetPrefab;
    public ThumbnailSetup ThumbnailSetupPrefab;
    public string GlbToolPath;
}
