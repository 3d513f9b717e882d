/*
 * Tests the theme system. The constructor builds a Theme with color 1 red, color 2 blue, sprite 1,
 * TMP font 1 and legacy font 1, and registers it on a new ThemeMeta. Tests then add themed
 * components that name ids through slots and apply the theme to a hierarchy, a scene or the active
 * scene. The Host starts outside play mode, where ApplyTheme changes the theme's components
 * directly. In play mode, UpdateTheme changes a runtime copy that CleanTheme discards. Dispose
 * restores play mode for the next test.
 */
using System.Collections.Generic;
using System.Linq;
using LorneRen;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[Collection("Host")]
public class Themes : System.IDisposable
{
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1), Green = new Color(0, 1, 0, 1);
    readonly Sprite _sprite = Sprite.Create(null, default, default);
    readonly Font _oldFont = new Font("old");
    readonly ThemeFontItem _font;
    readonly Theme _theme;

    public Themes()
    {
        Host.Reset();
        Host.IsPlaying = false;
        var asset = ScriptableObject.CreateInstance<TMP_FontAsset>();
        asset.material = new Material((Shader)null);
        // The font item wraps a TMP font asset whose material the TMP text is later expected to
        // take.
        _font = ScriptableObject.CreateInstance<ThemeFontItem>().Set("_font", asset);
        _theme = H.Go("Theme").AddComponent<Theme>();
        // Colors sit on the theme object itself. Sprites and fonts sit on a child, which ThemeCast
        // is later shown to reach.
        _theme.GetOrAddDictDef<ThemeColors>().OverrideItems(new Dictionary<int, Color> { [1] = Red, [2] = Blue });
        var assets = H.Go("Assets", _theme.transform).transform;
        assets.gameObject.AddComponent<ThemeSprites>().OverrideItems(new Dictionary<int, Sprite> { [1] = _sprite });
        assets.gameObject.AddComponent<ThemeFonts>().OverrideItems(new Dictionary<int, ThemeFontItem> { [1] = _font });
        assets.gameObject.AddComponent<ThemeOldFonts>().OverrideItems(new Dictionary<int, Font> { [1] = _oldFont });
        // The ThemeMeta isn't kept; the tests reach it through ThemeMeta.Instance.
        ScriptableObject.CreateInstance<ThemeMeta>().Set("_theme", _theme);
    }

    public void Dispose() => Host.IsPlaying = true;

    /// <summary>
    /// Builds a slot of any kind with its private id set.
    /// </summary>
    static T Slot<T>(int id) where T : new() => new T().Set("_id", id);
    static ThemeColor C(int id, float alpha = 1) => Slot<ThemeColor>(id).Set("_alpha", alpha);

    static T Themed<T>(Transform parent, params (string field, object value)[] fields) where T : Component
    {
        // H.With adds the graphic first and the themed component last, and returns the themed one.
        // ThemedOutline needs an Outline; the others get an Image.
        var c = (Component)H.With(typeof(T).Name, parent, typeof(T) == typeof(ThemedOutline) ? typeof(Outline) : typeof(Image), typeof(T));
        foreach (var (f, v) in fields) c.Set(f, v);
        return (T)c;
    }

    static Color ColorOf(Component themed) => themed.GetComponent<Graphic>().color;

    [Fact]
    public void ApplyingToAHierarchyThemesEveryKindOfThemedComponent()
    {
        var root = H.Go("UI").transform;
        var toggle = H.Go("Toggle", root).AddComponent<Toggle>();
        var graphic = Themed<ThemedGraphic>(root, ("_color", C(1)));
        // Id 9 isn't in the theme. The asserted result is slot 2's blue with alpha .5.
        var multi = Themed<ThemedGraphicMulti>(root, ("_colors", new[] { C(9), C(2, .5f), C(1) }));
        var image = Themed<ThemedImage>(root, ("_sprite", Slot<ThemeSprite>(1)));
        // Sprite id 2 doesn't exist and _hideIfNull is set, so the Image is disabled.
        var hidden = Themed<ThemedImage>(root, ("_sprite", Slot<ThemeSprite>(2)), ("_hideIfNull", true));
        var outline = Themed<ThemedOutline>(root, ("_color", C(2)));
        var selectable = (ThemedSelectable)H.With("Sel", root, typeof(Selectable), typeof(ThemedSelectable));
        // _disabled names the missing id 9, and the disabled color comes out as default (all
        // zero).
        foreach (var (f, id) in new[] { ("_normal", 1), ("_highlight", 2), ("_pressed", 1), ("_selected", 2), ("_disabled", 9) })
            selectable.Set(f, C(id));
        var text = H.With("Text", root, typeof(Text), typeof(ThemedText)).Set("_color", C(2)).Set("_font", Slot<ThemeOldFont>(1));
        var tmp = H.With("TMP", root, typeof(TextMeshProUGUI), typeof(ThemedTMPText)).Set("_color", C(1)).Set("_font", Slot<ThemeFont>(1));
        var toggled = Themed<ThemedToggleGraphic>(root, ("_color", C(1)), ("_onColor", C(2)), ("_toggle", toggle));
        var toggledImage = Themed<ThemedToggleImage>(root, ("_color", C(1)), ("_onColor", C(2)), ("_toggle", toggle), ("_onSprite", _sprite));
        var ttext = H.Go("TText", root).AddComponent<TText>().Set("_textColor", C(1)).Set("_textOnColor", C(2, .5f)).Set("_toggle", toggle).Set("_font", Slot<ThemeFont>(1));
        // The graphic is made inactive; the first assertion shows it is themed anyway.
        graphic.gameObject.SetActive(false);

        ThemeMeta.ApplyTheme(root.gameObject);

        Assert.Equal(Red, ColorOf(graphic));
        Assert.Equal(new Color(0, 0, 1, .5f), ColorOf(multi));
        Assert.Same(_sprite, image.GetComponent<Image>().sprite);
        Assert.False(hidden.GetComponent<Image>().enabled);
        Assert.Equal(Blue, outline.GetComponent<Outline>().effectColor);
        var block = selectable.GetComponent<Selectable>().colors;
        Assert.Equal(new[] { Red, Blue, Red, Blue, default }, new[] { block.normalColor, block.highlightedColor, block.pressedColor, block.selectedColor, block.disabledColor });
        Assert.Equal(Blue, ColorOf(text));
        Assert.Same(_oldFont, text.GetComponent<Text>().font);
        Assert.Equal(Red, ColorOf(tmp));
        Assert.Same(_font.Font, tmp.GetComponent<TMP_Text>().font);
        Assert.Same(_font.Font.material, tmp.GetComponent<TMP_Text>().material);
        // With the toggle off, each toggle-driven component shows its off color, and the toggle
        // image has no sprite.
        Assert.Equal(new[] { Red, Red, Red }, new[] { ColorOf(toggled), ColorOf(toggledImage), ttext.color });
        Assert.Null(toggledImage.GetComponent<Image>().sprite);

        // Turning the toggle on updates them without another ApplyTheme call. TText's on color
        // keeps its alpha of .5.
        toggle.isOn = true;
        Assert.Equal(new[] { Blue, Blue, new Color(0, 0, 1, .5f) }, new[] { ColorOf(toggled), ColorOf(toggledImage), ttext.color });
        Assert.Same(_sprite, toggledImage.GetComponent<Image>().sprite);
    }

    [Fact]
    public void ApplyingToAScene_TheActiveScene_OrOneComponent()
    {
        var here = Themed<ThemedGraphic>(null, ("_color", C(1)));
        var other = Themed<ThemedGraphic>(null, ("_color", C(2)));
        var scene = SceneManager.CreateScene("Other");
        SceneManager.MoveGameObjectToScene(other.gameObject, scene);

        // Only the scene passed in changes, and it is marked dirty.
        ThemeMeta.ApplyTheme(scene);
        Assert.Equal(Blue, ColorOf(other));
        Assert.NotEqual(Red, ColorOf(here));
        Assert.True(scene.isDirty);

        // With no argument, the active scene is themed.
        ThemeMeta.ApplyTheme();
        Assert.Equal(Red, ColorOf(here));

        here.UpdateColor(C(2, .5f));
        Assert.Equal(new Color(0, 0, 1, .5f), ColorOf(here));
    }

    [Fact]
    public void InPlayModeARuntimeCopyIsChangedAndAllScenesFollowIt()
    {
        Host.IsPlaying = true;
        var here = Themed<ThemedGraphic>(null, ("_color", C(1)));
        var other = Themed<ThemedGraphic>(null, ("_color", C(2)));
        SceneManager.MoveGameObjectToScene(other.gameObject, SceneManager.CreateScene("Other"));

        // The change goes to a runtime copy. here turns green, other keeps blue for id 2, and
        // _theme itself still maps 1 to red.
        Assert.True(ThemeMeta.UpdateTheme<ThemeColors>(colors => colors.OverrideItems(new Dictionary<int, Color> { [1] = Green })));
        Assert.Equal(new[] { Green, Blue }, new[] { ColorOf(here), ColorOf(other) });
        Assert.Equal(Red, _theme.Color(C(1)));
        Assert.True(ThemeMeta.IsSelectedTheme(_theme));
        // For ThemeSprites, UpdateTheme returns false.
        Assert.False(ThemeMeta.UpdateTheme<ThemeSprites>(_ => { }));

        // CleanTheme drops the copy and returns graphics to the theme's own colors.
        ThemeMeta.CleanTheme();
        Assert.Equal(Red, ColorOf(here));

        ThemeMeta.UpdateTheme<ThemeColors>(colors => colors.OverrideItems(new Dictionary<int, Color> { [1] = Blue }));
        // A scene made active after an update is themed from the updated copy.
        var next = SceneManager.CreateScene("Next");
        var late = Themed<ThemedGraphic>(null, ("_color", C(1)));
        SceneManager.MoveGameObjectToScene(late.gameObject, next);
        SceneManager.SetActiveScene(next);
        Assert.Equal(Blue, ColorOf(late));
    }

    class Probe : IThemed<ThemeFonts>
    {
        /// <summary>
        /// Records the ThemeFonts handed to ApplyTheme.
        /// </summary>
        public ThemeFonts Got;
        public void ApplyTheme(ThemeFonts theme) => Got = theme;
    }

    [Fact]
    public void DefinitionSlotLists_Instances_GetOrAddDictDef_AndThemeCast()
    {
        Assert.Same(_theme.GetComponent<ThemeColors>(), _theme.GetOrAddDictDef<ThemeColors>());
        var definition = ScriptableObject.CreateInstance<ThemeDefinition>();
        Assert.Same(definition, ThemeDefinition.Instance);
        Assert.Same(Resources.FindObjectsOfTypeAll<ThemeMeta>().Single(), ThemeMeta.Instance);
        // The static slot lists are read here, before the dictionaries are written. The assertions
        // hold only because each one reflects later writes.
        var lists = new[] { ("_colorSlots", ThemeDefinition.ColorSlots), ("_spriteSlots", ThemeDefinition.SpriteSlots), ("_fontSlots", ThemeDefinition.FontSlots), ("_oldFontSlots", ThemeDefinition.OldFontSlots) };
        foreach (var (field, _) in lists)
            ((ThemeDefinition.SlotDict)definition.Get(field))[lists.Length] = field;
        foreach (var (field, slots) in lists)
            Assert.Equal(new[] { (lists.Length, field) }, slots);

        var probe = new Probe();
        // ThemeCast finds ThemeFonts under the theme's child and passes it in. A bare Theme
        // without one gives false.
        Assert.True(probe.ThemeCast(_theme));
        Assert.Same(_theme.GetComponentInChildren<ThemeFonts>(), probe.Got);
        Assert.False(probe.ThemeCast(H.Go("Bare").AddComponent<Theme>()));
    }
}
