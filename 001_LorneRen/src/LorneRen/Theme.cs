using UnityEngine;

namespace LorneRen {
    public class Theme : MonoBehaviour {
    }

    public static class IThemedExtensions {
    }
}
