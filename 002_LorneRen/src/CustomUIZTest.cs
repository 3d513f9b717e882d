/*
 * Sets the UI z-test comparison on every Graphic under this object, inactive ones included, on
 * Awake and again whenever the application regains focus. TMP text has its font material
 * converted; other graphics get a material built from the one they currently render with.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class CustomUIZTest : MonoBehaviour
{
    private void Awake()
    {
        ConvertAll();
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            ConvertAll();
        }
    }

    private void ConvertAll()
    {
        // The cache lasts one ConvertAll pass and is keyed by material and comparison, so a
        // material shared by several graphics is converted once per pass.
        var converted = new Dictionary<(Material mat, CompareFunction comp), Material>();
        Material convert(Material original, CompareFunction comparison)
        {
            var key = (original, comparison);

            if (converted.TryGetValue(key, out var m))
            {
                return m;
            }
            else if (original.HasProperty(ValueName))
            {
                if (original.GetInt(ValueName) == (int)comparison)
                {
                    original.SetInt(ValueName, (int)comparison);
                    converted[key] = original;
                    return original;
                }
            }

            // A material already at the wanted value is reused above; otherwise, even when it
            // lacks the property, a copy gets the value so the shared original keeps its own
            // setting.
            converted[key] = m = new Material(original);
            m.SetInt(ValueName, (int)comparison);

            return m;
        }

        foreach (var graphic in GetComponentsInChildren<Graphic>(true))
        {
            if (graphic is TMP_Text tmp)
            {
                tmp.fontMaterial = convert(tmp.fontMaterial, _comparison);
            }
            else
            {
                graphic.material = convert(graphic.materialForRendering, _comparison);
            }
        }
    }

    private const string ValueName = "unity_GUIZTestMode";
    [SerializeField] private CompareFunction _comparison = CompareFunction.Always; 
}
