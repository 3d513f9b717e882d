/*
 * Runs a LensonApi request as an editor coroutine and keeps its outcome for IMGUI editor code.
 * Call clears the previous state, then starts V20Request if one is set, otherwise Request. The
 * success and error callbacks drop the coroutine handle and store Data or the error strings.
 * CurrentStatus derives Idle, Calling, Error or Success from that state, and CallGUI draws a
 * button plus a status line from it on every GUI pass.
 */
using System;
using static LensonApi;
using static LensonApi.V20;
using Unity.EditorCoroutines.Editor;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Non-generic base that lets callers read CurrentStatus without knowing T; its own getter is never
/// assigned, so it returns Status.Idle.
/// </summary>
public abstract class EditorApiUtil
{
    public virtual Status CurrentStatus { get; }

    public enum Status
    {
        Idle,
        Calling,
        Error,
        Success
    }
}

/// <summary>
/// The class constraint on T lets a null Data stand for no result yet.
/// </summary>
public class EditorApiUtil<T> : EditorApiUtil where T : class
{
    private EditorCoroutine _calling;

    public ApiRequest<T> Request { get; set; }
    public V20ApiRequest<T> V20Request { get; set; }
    public T Data { get; private set; }
    public string Error { get; private set; }
    public string ErrorResponse { get; private set; }

    public bool IsCalling => _calling != null;

    public bool IsError => Error != null || ErrorResponse != null;

    public override Status CurrentStatus
    {
        get
        {
            // Checked in priority order: an in-flight call wins, then any error string, and only
            // then a non-null Data means Success.
            if (_calling != null) return Status.Calling;
            if (Error != null || ErrorResponse != null) return Status.Error;
            return Data == null ? Status.Idle : Status.Success;
        }
    }

    public void CallGUI(string callLabel, string loadLabel, Action<T> onSuccess, UserToken user = null)
    {
        GUI.enabled = !IsCalling;
        if (GUILayout.Button(callLabel))
        {
            // No callbacks are passed here; the result is picked up through CurrentStatus on later
            // GUI passes.
            Call(null, null, user);
        }

        GUI.enabled = true;

        switch (CurrentStatus)
        {
            case Status.Calling:
                EditorGUILayout.LabelField(loadLabel);
                break;
            case Status.Error:
                EditorGUILayout.LabelField("Error: " + Error);
                EditorGUILayout.LabelField(ErrorResponse);
                break;
            case Status.Success:
                // Runs on every GUI pass while the status stays Success, each time with the same
                // stored Data.
                onSuccess(Data);
                break;
        }
    }

    /// <summary>
    /// Resets Data and both error strings, and stops any running coroutine so IsCalling becomes
    /// false.
    /// </summary>
    public void Clear()
    {
        Data = null;
        Error = ErrorResponse = null;
        if (_calling != null)
        {
            EditorCoroutineUtility.StopCoroutine(_calling);
            _calling = null;
        }
    }

    public void Call(Action<T> onSuccess = null, Action<string, string> onError = null, UserToken user = null)
    {
        // Clearing first keeps an earlier result or error from showing alongside the new call.
        Clear();
        // V20Request takes precedence over Request, and the user token reaches only the V20 path;
        // the coroutine is tied to this object.
        _calling = EditorCoroutineUtility.StartCoroutine(V20Request == null
                                                             ? Request.Calling(data =>
                                                                               {
                                                                                   // Nulling the handle before storing data moves
                                                                                   // CurrentStatus from Calling to Success.
                                                                                   _calling = null;
                                                                                   Data     = data;
                                                                                   onSuccess?.Invoke(data);
                                                                               }, (error, response) =>
                                                                               {
                                                                                   // Sets both error fields, so IsError and
                                                                                   // Status.Error hold even if only one of them is
                                                                                   // non-null.
                                                                                   _calling      = null;
                                                                                   Error         = error;
                                                                                   ErrorResponse = response;
                                                                                   onError?.Invoke(error, response);
                                                                               })
                                                             : V20Request.Calling(data =>
                                                                                  {
                                                                                      _calling = null;
                                                                                      Data     = data;
                                                                                      onSuccess?.Invoke(data);
                                                                                  }, (error, response) =>
                                                                                  {
                                                                                      _calling      = null;
                                                                                      Error         = error;
                                                                                      ErrorResponse = response;
                                                                                      onError?.Invoke(error, response);
                                                                                  }, user), this);
    }
}
