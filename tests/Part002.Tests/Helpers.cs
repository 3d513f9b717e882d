/*
 * Tests two UI helpers. CustomUIZTest, once added, gives every Graphic under its object, including
 * inactive ones and TextMeshPro text, a material whose unity_GUIZTestMode is 8. Materials that
 * need the change are copied, and one copy is shared between graphics that had the same material.
 * It repeats this when the application regains focus. PlayerPrefsUtils returns null for a missing
 * key, or the given default, and keeps a stored zero or false apart from a missing key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VelveRia.Utils;
using Xunit;

[Collection("Host")]
public class Helpers
{
    public Helpers() => Host.Reset();

    /// <summary>
    /// The material property that CustomUIZTest sets and that these assertions read.
    /// </summary>
    const string ZTest = "unity_GUIZTestMode";

    /// <summary>
    /// Makes a material that has the z-test property only when a value is given.
    /// </summary>
    static Material Mat(int? zTest = null)
    {
        var m = new Material((Shader)null);
        if (zTest is int z) m.SetInt(ZTest, z);
        return m;
    }

    [Fact]
    public void CustomUIZTestConvertsEveryChildMaterialOnceAtAwakeAndOnFocus()
    {
        var root = H.Go("UI").transform;
        Graphic With(Material m, bool active = true)
        {
            var g = H.Go("G", root).AddComponent<Image>();
            g.material = m;
            g.gameObject.SetActive(active);
            return g;
        }
        // shared is used by a and b. ready already holds 8. other is the text's font material.
        // hidden is inactive and has no material set.
        var (shared, ready, other) = (Mat(), Mat(8), Mat(4));
        var (a, b, c, hidden) = (With(shared), With(shared), With(ready), With(null, false));
        var text = H.Go("T", root).AddComponent<TextMeshProUGUI>();
        text.fontMaterial = other;

        root.gameObject.AddComponent<CustomUIZTest>();

        // a and b end up on one converted copy, and shared itself never gains the property.
        Assert.Same(a.material, b.material);
        Assert.NotSame(shared, a.material);
        Assert.False(shared.HasProperty(ZTest));
        // A material that already holds 8 is left in place. The text gets a copy, and its original
        // keeps 4.
        Assert.Same(ready, c.material);
        Assert.NotSame(other, text.fontMaterial);
        Assert.Equal(4, other.GetInt(ZTest));
        Assert.Equal(new[] { 8, 8, 8 }, new[] { a.material.GetInt(ZTest), hidden.material.GetInt(ZTest), text.fontMaterial.GetInt(ZTest) });

        // Losing focus converts nothing. Regaining focus converts the newly set material to 8
        // again.
        var fresh = a.material = Mat(3);
        Host.Focus(false);
        Assert.Same(fresh, a.material);
        Host.Focus(true);
        Assert.Equal(8, a.material.GetInt(ZTest));
    }

    [Fact]
    public void PlayerPrefsUtilsTellsAMissingKeyFromAStoredZeroOrFalse()
    {
        // Missing keys give null unless a default is passed, in which case the default comes back.
        Assert.Equal((null, 2f, null, true), (PlayerPrefsUtils.GetFloat("f"), PlayerPrefsUtils.GetFloat("f", 2), PlayerPrefsUtils.GetBool("b"), PlayerPrefsUtils.GetBool("b", true)));
        PlayerPrefs.SetFloat("f", 0);
        PlayerPrefsUtils.SetBool("b", false);
        PlayerPrefs.SetInt("n", 5);
        // Stored values win over defaults, even 0 and false. GetBool reads an int key holding 5 as
        // true.
        Assert.Equal((0f, 0f, false, false, true), (PlayerPrefsUtils.GetFloat("f"), PlayerPrefsUtils.GetFloat("f", 2), PlayerPrefsUtils.GetBool("b"), PlayerPrefsUtils.GetBool("b", true), PlayerPrefsUtils.GetBool("n")));
    }
}
