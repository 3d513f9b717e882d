/*
 * Tests EditorApiUtil against the fixture's API server. A click on the button drawn by CallGUI
 * starts the upload-URL request. While the call runs, the same GUI draws a disabled button and the
 * loading label, and once it ends it draws the returned URL. A request for an unknown model then
 * drives the error path through Call's error callback, and Clear right after Call must keep the
 * status at Idle.
 */
using UnityEditor;
using UnityEngine.StandIn;
using Xunit;

[Collection("Host")]
public class EditorApiTests : ApiServerFixture
{
    [Fact]
    public void CallGuiRunsTheUploadUrlRequestAndReportsSuccessErrorAndClear()
    {
        Inspect.Reset();
        var util = new EditorApiUtil<LensonApi.V2.UploadUrl> { Request = LensonApiEditor.V2.GetAssetBundleUploadUrl(Write, "aviator", BuildTarget.iOS) };
        // Gui stands for one frame of the inspector; it is called again after each step so the
        // asserts see what that frame drew.
        void Gui() => util.CallGUI("Get URL", "Loading...", data => UnityEngine.GUILayout.Label(data.Url, null));

        GUIHost.Click("Get URL");
        Gui();
        Assert.Equal(EditorApiUtil.Status.Calling, util.CurrentStatus);
        GUIHost.Log.Clear();
        Gui();
        Assert.False(GUIHost.Log.Find("Get URL").Enabled);
        Assert.Contains("Loading...", GUIHost.Log.Labels());
        Assert.True(Host.RunUntil(() => !util.IsCalling));
        Assert.Equal(EditorApiUtil.Status.Success, util.CurrentStatus);
        GUIHost.Log.Clear();
        Gui();
        Assert.Contains(GUIHost.Log, d => d.Label.Contains("models/aviator/iOS"));

        util.Request = LensonApiEditor.V2.GetAssetBundleUploadUrl(Write, "missing", BuildTarget.Android);
        string error = null;
        util.Call(null, (e, response) => error = response);
        Assert.True(Host.RunUntil(() => !util.IsCalling));
        Assert.Equal(EditorApiUtil.Status.Error, util.CurrentStatus);
        Assert.Equal(util.ErrorResponse, error);
        GUIHost.Log.Clear();
        Gui();
        Assert.Contains("Error: " + util.Error, GUIHost.Log.Labels());

        util.Call();
        util.Clear();
        // RunUntil returning false here means the status stayed Idle for the whole 300 wait, so
        // the call started just before Clear never changed it.
        Assert.False(Host.RunUntil(() => util.CurrentStatus != EditorApiUtil.Status.Idle, 300));
    }
}
