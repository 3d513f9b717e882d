/*
 * Tests the Responsive component, its editor, and the responsive canvas scaler and layout group
 * editors, on a host screen of 1920 by 1080 set before each fact. Responsive builds a panel
 * holding a Responsive and a Sized component. Targeted opens the editor and ticks Sized as the
 * override target. Override types a size into the two unlabelled fields and clicks Create New.
 * Each override keeps its own copy of the target's values, and on a frame Responsive copies in the
 * override whose ratio is nearest the screen's.
 */
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VelviNix;
using Xunit;

public class Sized : MonoBehaviour
{
    public int Size;
}

[Collection("Host")]
public class ResponsiveTests
{
    public ResponsiveTests()
    {
        Inspect.Reset();
        Host.SetScreen(1920, 1080);
    }

    static (Responsive, Sized) Responsive()
    {
        var go = new GameObject("panel");
        return (go.AddComponent<Responsive>(), go.AddComponent<Sized>());
    }

    static ResponsiveEditor Targeted(Responsive responsive)
    {
        var editor = Inspect.Create<ResponsiveEditor>(responsive);
        GUIHost.Set("Override targets (None selected)", true);
        GUIHost.Set("Sized", true);
        Inspect.Draw(editor);
        return editor;
    }

    // Creates an override of the given size, as the inspector's user does.
    static GameObject Override(ResponsiveEditor editor, int width, int height)
    {
        // Both size fields have an empty label; the width is set first and the height second,
        // matching the order in which they are drawn.
        GUIHost.Set("", width);
        GUIHost.Set("", height);
        GUIHost.Click("Create New");
        Inspect.Draw(editor);
        // The new override is found by ratio, cross-multiplied to avoid division. For 1920 by
        // 1080, an override stored as 16 by 9 matches because 16 * 1080 and 9 * 1920 are both
        // 17280.
        return ((Responsive)editor.target).GetOverrides().Single(o => o.width * height == o.height * width).value;
    }

    [Fact]
    public void ResponsiveEditorCreatesWritesReadsAndDeletesOverrides()
    {
        var (responsive, sized) = Responsive();
        Inspect.Create<ResponsiveEditor>(responsive);
        var editor = Targeted(responsive);
        // Opening the editor has created an inactive child named _responsive and made it the
        // panel's first child.
        var parent = responsive.transform.Cast<Transform>().Single(t => t.name == "_responsive");
        Assert.False(parent.gameObject.activeSelf);
        Assert.Same(parent, responsive.transform.GetChild(0));

        // The override takes the target's values when it is created, so it holds 5 and later edits
        // to Sized do not reach it.
        sized.Size = 5;
        var created = Override(editor, 1920, 1080);
        Assert.Equal("16:9", created.name);
        Assert.False(created.activeSelf);
        Assert.Equal(5, created.GetComponent<Sized>().Size);
        Assert.Contains("Override targets (Sized)", Inspect.Draw(editor).Labels());

        sized.Size = 7;
        // Write copies the component's current 7 into the override, and Read copies it back over
        // the 1 set by hand.
        GUIHost.Click("Write");
        Inspect.Draw(editor);
        Assert.Equal(7, created.GetComponent<Sized>().Size);
        sized.Size = 1;
        GUIHost.Click("Read");
        Inspect.Draw(editor);
        Assert.Equal(7, sized.Size);
        GUIHost.Click("Delete");
        Inspect.Draw(editor);
        Assert.True(created == null);
        Assert.DoesNotContain("Delete", Inspect.Draw(editor).Labels());

        // With the targeted component destroyed, the header falls back to showing no targets.
        Object.DestroyImmediate(sized);
        Assert.Contains("Override targets (None selected)", Inspect.Draw(editor).Labels());
    }

    [Fact]
    public void ResponsiveAppliesTheOverrideNearestTheScreenRatio()
    {
        var (responsive, sized) = Responsive();
        var editor = Targeted(responsive);
        sized.Size = 43;
        Override(editor, 4, 3);
        sized.Size = 169;
        Override(editor, 16, 9);
        // Size is zeroed so that the value after the frame can only come from an override.
        sized.Size = 0;
        Host.Frame();
        Assert.Equal(169, sized.Size);
        // 1920/1080 is about 1.78, which matches 16:9 and gives 169; 1000/800 is 1.25, nearer 4:3
        // (1.33) than 16:9, so it gives 43.
        Host.SetScreen(1000, 800);
        Host.Frame();
        Assert.Equal(43, sized.Size);
    }

    [Fact]
    public void SettingGroupDrawerShowsEachSettingsStateAndUpdatesTheComponentAfterAnEdit()
    {
        var scaler = new GameObject("canvas").AddComponent<ResponsiveCanvasScaler>();
        var editor = Inspect.Create<ResponsiveCanvasScalerEditor>(scaler);
        Assert.Equal(new[] { "[✓] Default", "Aspect ratio settings", "[✗] _4x3", "[✗] _3x2__16x10", "[✗] _16x9", "[✗] _19_5x9", "Device settings", "[✗] I Phone X", "[✗] I Pad" },
                     Inspect.Draw(editor).Labels());
        // The draw that takes the new resolution still shows _16x9 as [--]. The scaler is updated
        // after it, so the next draw shows [✓] and the scaler holds 800 by 600 with the 0.5 match
        // set by hand kept.
        GUIHost.Set("[✗] _16x9", true);
        GUIHost.Set("Enabled", true);
        Inspect.Draw(editor);
        scaler.matchWidthOrHeight = 0.5f;
        GUIHost.Set("Reference Resolution", true);
        GUIHost.Set("", new Vector2(800, 600));
        Assert.Contains("[--] _16x9", Inspect.Draw(editor).Labels());
        Assert.Contains("[✓] _16x9", Inspect.Draw(editor).Labels());
        Assert.Equal((new Vector2(800, 600), 0.5f), (scaler.referenceResolution, scaler.matchWidthOrHeight));
    }

    [Fact]
    public void ScalerEditorForcesScaleWithScreenSizeAndMatchWidthOrHeight()
    {
        var scaler = new GameObject("canvas").AddComponent<ResponsiveCanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
        scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        // Drawing the inspector alone is enough to force both modes.
        Inspect.Draw(Inspect.Create<ResponsiveCanvasScalerEditor>(scaler));
        Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
        Assert.Equal(CanvasScaler.ScreenMatchMode.MatchWidthOrHeight, scaler.screenMatchMode);
    }

    [Fact]
    public void LayoutGroupEditorDrawsTheGroupSettingUnderTheStandardFields()
    {
        var group = new GameObject("list").AddComponent<ResponsiveVerticalLayoutGroup>();
        var labels = Inspect.Draw(Inspect.Create<ResponsiveVerticalLayoutGroupEditor>(group)).Labels();
        // Spacing must appear before the note, and the first row after the note is the Default
        // setting.
        var note = labels.IndexOf("Settings above may be overriden by the settings below.");
        Assert.InRange(labels.IndexOf("Spacing"), 0, note);
        Assert.Equal("[✓] Default", labels[note + 1]);
    }
}
