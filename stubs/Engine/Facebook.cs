// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in stand-in that logs the device's account
// in at the stand-in server and sends the Graph calls there over HTTP. Users and friends come from
// the server's data file; the app link is the one the game was opened with (a launch setting).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using EngineStandIn;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Answers the game's Facebook calls on the main thread. Each callback is queued with Host.Post
    /// and runs at the start of a later Step. A login's token is kept in PlayerPrefs and restored
    /// by Init. Graph and app-request calls go through Call with that token added to the query.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
    public interface IAppLinkResult : IResult { string Url { get; } }

    class Result : IGraphResult, ILoginResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID => ResultDictionary.TryGetValue("request", out object r) ? r?.ToString() : null;
        public IEnumerable<string> To => ResultDictionary.TryGetValue("to", out object t) && t is List<object> l ? l.Select(x => x.ToString()) : new string[0];
        public string Url { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        /// <summary>Settings of the start: the Graph's address, this device's account and the app link it was opened with.</summary>
        public static string GraphUrl = "http://127.0.0.1:7070/graph/";
        public static string DeviceUser = "";
        public static string LaunchUrl = "";
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static FB() { Host.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        // The SDK keeps the session on the device between launches, beside the game's own settings.
        const string SavedToken = "FacebookSDK.token", SavedUser = "FacebookSDK.user";

        /// <summary>
        /// onHideUnity is never called here, unlike the SDK, which calls it when a Facebook dialog
        /// covers the game. Nothing checks that Init ran before the other calls either, while the
        /// SDK fails with an error asking whether FB.Init was called.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (PlayerPrefs.HasKey(SavedToken))
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = PlayerPrefs.GetString(SavedToken), UserId = PlayerPrefs.GetString(SavedUser) };
            Host.Post(() => onInitComplete?.Invoke());
        }

        /// <summary>
        /// The permissions are ignored and no login dialog is shown; without a device user the
        /// result is simply cancelled.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (string.IsNullOrEmpty(DeviceUser))
            {
                Host.Post(() => callback?.Invoke(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }));
                return;
            }
            Call(System.Net.Http.HttpMethod.Post, "login?user=" + Uri.EscapeDataString(DeviceUser), null, r =>
            {
                if (r.Error == null)
                {
                    r.AccessToken = AccessToken.CurrentAccessToken = new AccessToken { TokenString = r.ResultDictionary["access_token"].ToString(), UserId = r.ResultDictionary["user_id"].ToString() };
                    PlayerPrefs.SetString(SavedToken, r.AccessToken.TokenString);
                    PlayerPrefs.SetString(SavedUser, r.AccessToken.UserId);
                }
                callback?.Invoke(r);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(SavedToken);
            PlayerPrefs.DeleteKey(SavedUser);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var m = method == HttpMethod.GET ? System.Net.Http.HttpMethod.Get : method == HttpMethod.DELETE ? System.Net.Http.HttpMethod.Delete : System.Net.Http.HttpMethod.Post;
            Call(m, WithToken(query), formData, r => callback?.Invoke(r));
        }

        /// <summary>
        /// filters, excludeIds and maxRecipients are ignored and no request dialog is shown; only
        /// message, data, title and the to list are sent.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var form = new Dictionary<string, string> { ["message"] = message, ["data"] = data ?? "", ["title"] = title ?? "" };
            if (to != null) form["to"] = string.Join(",", to);
            Call(System.Net.Http.HttpMethod.Post, WithToken("me/apprequests"), form, r => callback?.Invoke(r));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            var r = new Result { Url = LaunchUrl, RawResult = LaunchUrl, Error = string.IsNullOrEmpty(LaunchUrl) ? "The app was not opened by a link" : null };
            Host.Post(() => callback?.Invoke(r));
        }

        static string WithToken(string query)
        {
            query = query.TrimStart('/');
            string token = AccessToken.CurrentAccessToken?.TokenString ?? "";
            return query + (query.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(token);
        }

        static void Call(System.Net.Http.HttpMethod method, string path, IDictionary<string, string> form, Action<Result> done)
        {
            var request = new HttpRequestMessage(method, GraphUrl + path);
            if (form != null) request.Content = new FormUrlEncodedContent(form);
            Host.BeginIO();
            Task.Run(async () =>
            {
                var r = new Result();
                try
                {
                    HttpResponseMessage response = await client.SendAsync(request);
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    if (response.Content.Headers.ContentType?.MediaType?.StartsWith("image/") == true)
                    {
                        r.Texture = Texture2D.FromPng(body);
                        r.RawResult = "image " + r.Texture?.width + "x" + r.Texture?.height;
                    }
                    else
                    {
                        r.RawResult = Encoding.UTF8.GetString(body);
                        object parsed = Parse(JsonDocument.Parse(r.RawResult).RootElement);
                        if (parsed is Dictionary<string, object> d)
                        {
                            r.ResultDictionary = d;
                            if (d.TryGetValue("error", out object e) && e is Dictionary<string, object> ed) r.Error = ed["message"].ToString();
                        }
                    }
                    if (!response.IsSuccessStatusCode && r.Error == null) r.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { r.Error = e.InnerException?.Message ?? e.Message; }
                Host.Post(() => done(r));
                Host.EndIO();
            });
        }

        /// <summary>JSON as the SDK hands it over: objects as dictionaries, arrays as lists.</summary>
        static object Parse(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Parse(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Parse).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out long l) ? l : (object)e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null,
        };
    }
}
