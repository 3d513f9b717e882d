/*
 * Component exposing its serialized camera through a read-only property.
 */
using UnityEngine;

public class ThumbnailSetup : MonoBehaviour
{
    [SerializeField] private Camera _camera;

    public Camera Camera => _camera;
}
