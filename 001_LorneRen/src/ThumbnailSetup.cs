/*
 * Exposes this object's Camera component, which is looked up again on every access.
 */
using UnityEngine;

public class ThumbnailSetup : MonoBehaviour {
    public Camera Camera => GetComponent<Camera>();
}
