/*
 * Provides the base for API client tests. The constructor resets the host, sets the platform to
 * Android and binds a listener to port 0 to find a free loopback port. It then starts the API
 * server on that port and publishes its address in LORNEREN_API_SERVER, which Dispose clears
 * before stopping the server. Run drives a coroutine until a wrapper signals its end. Call, Upload
 * and Download build on Run to capture callbacks or a response body.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Base of the API client tests: a fresh API server on a free loopback port for each test, with the
/// engine's requests pointed at it, and coroutines run on the engine host until they end.
/// </summary>
public abstract class ApiServerFixture : IDisposable
{
    protected const string Read = "demo-read-key", Write = "demo-write-key", SignInKey = "local-sign-in-key";
    protected const string Email = "editor@lorneren.example", Password = "frames-2024";

    readonly ApiServer.Server _server;

    protected ApiServerFixture()
    {
        Host.Reset();
        Host.Platform = RuntimePlatform.Android;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _server = ApiServer.Server.Start(port);
        Environment.SetEnvironmentVariable("LORNEREN_API_SERVER", _server.BaseUrl);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("LORNEREN_API_SERVER", null);
        _server.Dispose();
    }

    class Runner : MonoBehaviour { }

    protected static void Run(IEnumerator routine)
    {
        bool done = false;
        new GameObject("caller").AddComponent<Runner>().StartCoroutine(Then(routine, () => done = true));
        // If the wrapped routine has not ended when RunUntil gives up after 3000, the assert fails
        // with this message.
        Assert.True(Host.RunUntil(() => done, 3000), "the call did not end");
    }

    static IEnumerator Then(IEnumerator routine, Action done)
    {
        // Yielding the inner IEnumerator runs it as a nested coroutine, so done is called only
        // after it finishes.
        yield return routine;
        done();
    }

    /// <summary>Runs a client call and gives what reached onSuccess, or the onError arguments.</summary>
    protected static (T Data, string Error, string Body) Call<T>(Func<Action<T>, Action<string, string>, IEnumerator> calling)
    {
        (T, string, string) result = default;
        // error ?? "" keeps even a null error message distinct from success, because Ok treats
        // only a null Error as success.
        Run(calling(data => result = (data, null, null), (error, body) => result = (default, error ?? "", body)));
        return result;
    }

    protected static T Ok<T>((T Data, string Error, string Body) result)
    {
        Assert.True(result.Error == null, result.Error + " " + result.Body);
        return result.Data;
    }

    protected static (bool, string) Upload(Func<Action<bool, string, string>, IEnumerator> uploading)
    {
        (bool, string) result = default;
        Run(uploading((success, _, body) => result = (success, body)));
        return result;
    }

    protected static byte[] Download(string url)
    {
        using var request = UnityWebRequest.Get(url);
        Run(Send(request));
        return request.downloadHandler.data;
    }

    static IEnumerator Send(UnityWebRequest request)
    {
        yield return request.SendWebRequest();
    }
}
