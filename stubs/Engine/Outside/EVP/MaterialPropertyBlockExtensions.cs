// Stand-in for the EVP material-property-block helpers (outside code): a chain of Set calls on a MaterialPropertyBlock.
using UnityEngine;

namespace EVP
{
    public static class MaterialPropertyBlockExtensions
    {
        public static MaterialPropertyBlock Set(this MaterialPropertyBlock block, string name, float value)
        {
            block.SetFloat(name, value);
            return block;
        }

        public static MaterialPropertyBlock Set(this MaterialPropertyBlock block, string name, Vector4 value)
        {
            block.SetVector(name, value);
            return block;
        }

        public static MaterialPropertyBlock Set(this MaterialPropertyBlock block, string name1, float value1, string name2, float value2) =>
            block.Set(name1, value1).Set(name2, value2);
    }
}
