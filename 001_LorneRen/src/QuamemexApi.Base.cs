using System;

public static partial class QuamemexApi
{
    public const string ApiBase = "https://api.example/";
    public const string FileBase = "https://files.example/";
    public const string FirebaseApiBase = "https://identitytoolkit.googleapis.com/v1/accounts";
    /// <summary>
    /// Set by the app; used to refresh an expired user token.
    /// </summary>
    public static string FirebaseApiKey;

    /// <summary>
    /// Appends the key as a query parameter and returns the same request.
    /// </summary>
    public static ApiRequestRaw WithApiKey(this ApiRequestRaw request, string apiKey)
    {
        request.Url = WithKey(request.Url, apiKey);
        return request;
    }

    public static V20.V20ApiRequest<T> WithApiKey<T>(this V20.V20ApiRequest<T> request, string apiKey)
    {
        request.Url = WithKey(request.Url, apiKey);
        return request;
    }

    private static string WithKey(string url, string apiKey)
        => url + (url.Contains('?') ? "&" : "?") + "key=" + Uri.EscapeDataString(apiKey);

    public static ApiRequest<T> AsJson<T>(this ApiRequestRaw request)
        => new ApiRequest<T> { Url = request.Url, PostData = request.PostData };

    /// <summary>
    /// The body goes through convert; when it throws, fallback gives the result.
    /// </summary>
    public static ApiRequest<T> AsJson<T>(this ApiRequestRaw request, Func<string, T> convert, Func<T> fallback)
        => new ConvertingRequest<T> { Url = request.Url, PostData = request.PostData, _convert = convert, _fallback = fallback };

    private class ConvertingRequest<T> : ApiRequest<T>
    {
        public Func<string, T> _convert;
        public Func<T> _fallback;

        protected override T Convert(string text)
        {
            try { return _convert(text); }
            catch (Exception) { return _fallback(); }
        }
    }
}
