/*
 * Tests the theme editors and drawers: selecting and applying a theme to the open scene or a saved
 * scene, the meta and theme inspectors' messages, and the TText and slot drawers writing ids,
 * alpha and objects. Text makes a TText bound to a colour slot through its serialized
 * _textColor._id. Its colour then shows which theme colour was applied.
 */
using System.Collections.Generic;
using System.Linq;
using LorneRen;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VelveRia;
using Xunit;

[Collection("Host")]
public class ThemeTests
{
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1), Green = new Color(0, 1, 0, 1);
    readonly ThemeMeta meta;
    readonly ThemeDefinition definition;
    readonly Theme theme;

    // A theme meta, a definition with the slots 1 "Primary" and 2 "Accent" of each kind, and a theme colouring them red and blue.
    public ThemeTests()
    {
        Inspect.Reset();
        meta = ScriptableObject.CreateInstance<ThemeMeta>();
        definition = ScriptableObject.CreateInstance<ThemeDefinition>();
        var so = new SerializedObject(definition);
        foreach (var slots in new[] { "_colorSlots", "_spriteSlots", "_fontSlots", "_oldFontSlots" })
            KvDictDrawer.SetFromDict(so.FindProperty(slots), new Dictionary<int, string> { [1] = "Primary", [2] = "Accent" }, (p, v) => p.stringValue = v);
        // Writes the filled lists to the definition; without this the edits stay only in the
        // SerializedObject.
        so.ApplyModifiedProperties();
        theme = new GameObject("Dark").AddComponent<Theme>();
        theme.GetOrAddDictDef<ThemeColors>().OverrideItems(new Dictionary<int, Color> { [1] = Red, [2] = Blue });
    }

    static TText Text(int colorSlot)
    {
        var text = new GameObject("label").AddComponent<TText>();
        var so = new SerializedObject(text);
        so.FindProperty("_textColor._id").intValue = colorSlot;
        so.ApplyModifiedProperties();
        return text;
    }

    [Fact]
    public void SetThisThemeSelectsTheThemeAndAppliesIt()
    {
        var text = Text(1);
        var editor = Inspect.Create<ThemeEditor>(theme);
        GUIHost.Click("Set this theme");
        Inspect.Draw(editor);
        Assert.Same(theme, ThemeMetaEditor.GetTheme());
        // The text on slot 1 is red at once, so setting the theme also applies it to the open
        // scene.
        Assert.Equal(Red, text.color);
        // Only component kinds the theme holds are found: it has ThemeColors but no ThemeSprites.
        Assert.True(ThemeMetaEditor.TryGetThemeComponent<ThemeColors>(out _));
        Assert.False(ThemeMetaEditor.TryGetThemeComponent<ThemeSprites>(out _));
        Assert.Equal(MessageType.Info, Inspect.Draw(editor).Find("This is the current theme.").Value);
        Object.DestroyImmediate(definition);
        // With the definition destroyed, the inspector draws a single error box instead of the
        // current-theme message.
        Assert.Equal(MessageType.Error, Inspect.Draw(editor).Single().Value);
    }

    [Fact]
    public void ApplyThemeToAScenePathSavesItAndClosesItOnlyWhenItWasNotLoaded()
    {
        ThemeMetaEditor.SetTheme(theme);
        var text = Text(2);
        EditorSceneManager.SaveScene(text.gameObject.scene, "Assets/Shop.unity", true);
        // The scene is not loaded, so applying opens it, themes it, saves it and closes it again.
        // Reopened, its text shows the blue of slot 2, and a second apply while it is open leaves
        // it loaded.
        ThemeMetaEditor.ApplyTheme("Assets/Shop.unity");
        Assert.False(SceneManager.GetSceneByPath("Assets/Shop.unity").isLoaded);
        var scene = EditorSceneManager.OpenScene("Assets/Shop.unity", OpenSceneMode.Additive);
        Assert.Equal(Blue, SceneUtils.FindAllComponents<TText>(scene).Single().color);
        ThemeMetaEditor.ApplyTheme("Assets/Shop.unity");
        Assert.True(scene.isLoaded);
    }

    [Fact]
    public void ThemeMetaInspectorShowsTheDefinitionOrTheMissingDefinition()
    {
        var editor = Inspect.Create<ThemeMetaEditor>(meta);
        Assert.Equal(new[] { "Theme definition", "Color Slots", "Sprite Slots", "Font Slots", "Old Font Slots", "Theme" }, Inspect.Draw(editor).Labels());
        Object.DestroyImmediate(definition);
        var drawn = Inspect.Draw(editor);
        // With no definition, a help box takes the place of the definition and its four slot
        // lists, and Theme follows it.
        Assert.Equal("HelpBox", drawn[0].Kind);
        Assert.Equal("Theme", drawn[1].Label);
    }

    [Fact]
    public void TTextEditorEditsItsFieldsAndAppliesTheThemeAgainOnlyAfterAChange()
    {
        ThemeMetaEditor.SetTheme(theme);
        var text = Text(1);
        var toggle = new GameObject("toggle").AddComponent<UnityEngine.UI.Toggle>();
        var material = new Material(Shader.Find("TextMeshPro/Distance Field"));
        text.fontSharedMaterials = new[] { material };
        InternalEditorUtility.SetIsInspectorExpanded(material, true);
        text.color = Green;
        var editor = Inspect.Create<TTextEditor>(text);
        // Creating the TText editor collapses the font material's inspector, which was expanded
        // above.
        Assert.False(InternalEditorUtility.GetIsInspectorExpanded(material));
        Inspect.Draw(editor);
        // A draw with no edit keeps the green set by hand, so the theme is not applied on every
        // draw.
        Assert.Equal(Green, text.color);

        GUIHost.Set("Toggle Settings", true);
        GUIHost.Set("Font", "Accent");
        GUIHost.Set("Text Color", "Accent");
        GUIHost.Set("Toggle", toggle);
        GUIHost.Set("Text On Color", "Primary");
        // Accent writes id 2 for the font and text colour, and Primary writes 1 for the on colour.
        // The change makes the theme apply again, which turns the text blue.
        Inspect.Draw(editor);
        var so = new SerializedObject(text);
        Assert.Equal(new[] { 2, 2, 1 }, new[] { "_font._id", "_textColor._id", "_textOnColor._id" }.Select(p => so.FindProperty(p).intValue));
        Assert.Same(toggle, so.FindProperty("_toggle").objectReferenceValue);
        Assert.Equal(Blue, text.color);
    }

    [Fact]
    public void ColorSlotDrawerOffersTheColorSlotsAndItsSliderWritesTheAlpha()
    {
        ThemeMetaEditor.SetTheme(theme);
        var text = Text(7);
        var editor = Inspect.Create<TTextEditor>(text);
        // Slot 7 is not in the definition, so an <unknown color> entry is offered for the current
        // value; once Primary is chosen it is gone.
        Assert.Equal(new[] { "Primary", "Accent", "<unknown color>" }, Inspect.Draw(editor).Find("Text Color").Options);
        GUIHost.Set("Text Color", "Primary");
        // The unlabelled slider beside the slot popup sets the alpha, giving red with alpha 0.25.
        GUIHost.Set("", 0.25f);
        Inspect.Draw(editor);
        Assert.Equal(new Color(1, 0, 0, 0.25f), text.color);
        Assert.Equal(new[] { "Primary", "Accent" }, Inspect.Draw(editor).Find("Text Color").Options);
    }

    [Fact]
    public void SlotListDrawersShowARowPerSlotAndWriteTheChosenObject()
    {
        var font = ScriptableObject.CreateInstance<ThemeFontItem>();
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        foreach (var (dict, value) in new (ThemeDictDef, Object)[]
                 { (theme.GetOrAddDictDef<ThemeFonts>(), font), (theme.GetOrAddDictDef<ThemeOldFonts>(), new Font()), (theme.GetOrAddDictDef<ThemeSprites>(), sprite) })
        {
            var editor = Inspect.Create<ThemeDictDefEditor>(dict);
            GUIHost.Set("Items", true);
            Assert.Equal(new[] { "Items", "Primary", "Accent" }, Inspect.Draw(editor).Labels());
            GUIHost.Set("Accent", value);
            Inspect.Draw(editor);
            // The chosen object lands in the first stored pair under key 2, the Accent id.
            var pair = new SerializedObject(dict).FindProperty("_items._items.Array.data[0]");
            Assert.Equal(2, pair.FindPropertyRelative("_key").intValue);
            Assert.Same(value, pair.FindPropertyRelative("_value").objectReferenceValue);
        }
    }
}
