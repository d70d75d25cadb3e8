// Stand-in for the engine's runtime services (Time, Input, Debug, Screen, Application, PlayerPrefs,
// JsonUtility, WWW, SystemInfo, Social, scene loading) and its state-only components (Camera,
// Canvas, AudioSource, renderers, Animation, 2D colliders). No renderer, audio or physics engine:
// components keep their state, the host prints what a player would see or hear about.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using EngineStandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>(), pressedNext = new HashSet<string>();
        public static Vector3 mousePosition;
        public static bool multiTouchEnabled = true;

        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => Math.Sign(GetAxis(name));
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => pressed.Contains(name);

        /// <summary>The host's input: an axis value, or a button held down or let go.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetButton(string name, bool down)
        {
            if (down && held.Add(name)) pressedNext.Add(name);
            if (!down) held.Remove(name);
        }

        internal static void BeginFrame()
        {
            pressed.Clear();
            pressed.UnionWith(pressedNext);
            pressedNext.Clear();
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 480 by 854 here, where Unity reports the size of the actual
        /// screen or window.
        /// </summary>
        public static int width = 480;
        public static int height = 854;
        public static int sleepTimeout;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Both identifiers are fixed strings here, where Unity reports values taken from the
        /// device it runs on.
        /// </summary>
        public static string deviceUniqueIdentifier = "device";
        public static string deviceName = "device";
    }

    public static class Application
    {
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            foreach (MonoBehaviour mb in Host.FindAll<MonoBehaviour>()) Host.Call(mb, "OnApplicationQuit");
            Host.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the address, where Unity opens it in the browser or the app that handles it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Kept in one file a device; the host names the file. With no file it lives in memory.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string file;

        public static void Open(string path)
        {
            file = path;
            values = path != null && File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }

        static void Set(string key, object v)
        {
            values[key] = JsonSerializer.SerializeToElement(v);
            // Writes the whole file on every set or delete, where Unity writes to disk only on
            // PlayerPrefs.Save or when the application quits.
            Save();
        }

        public static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
    }

    /// <summary>Maps public fields by name, as the engine's serializer.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also maps public properties and skips private fields marked
        /// SerializeField, while Unity's JsonUtility does the opposite for both.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    /// <summary>A real HTTP GET, or POST when data is given; done when the answer or the error is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Requests time out after 10 seconds here, where Unity's WWW has no timeout of its own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;
        public readonly string url;
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                string type = headers != null && headers.TryGetValue("Content-Type", out string t) ? t : "application/x-www-form-urlencoded";
                request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            Host.BeginIO();
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.SendAsync(request);
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    text = Encoding.UTF8.GetString(bytes);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
                done = true;
                Host.EndIO();
            });
        }

        public bool isDone => done;
        public override bool keepWaiting => !done;
        public Texture2D texture => Texture2D.FromPng(bytes);
        /// <summary>
        /// Does nothing, where Unity's Dispose aborts a request that is still running.
        /// </summary>
        public void Dispose() { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Falls back to any camera when none is tagged MainCamera, where Unity returns null in
        /// that case.
        /// </summary>
        public static Camera main => Host.Components<Camera>().OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault();

        /// <summary>
        /// Both conversions treat the camera as orthographic, where Unity also handles perspective
        /// cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        public bool mute;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>Setting another clip stops the one that plays, as in the engine.</summary>
        public AudioClip clip
        {
            get => current;
            set { if (!ReferenceEquals(value, current)) isPlaying = false; current = value; }
        }

        public void Play() => isPlaying = current != null;
        public void Stop() => isPlaying = false;
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG header; no pixels are kept.</summary>
        public static Texture2D FromPng(byte[] png)
        {
            if (png == null || png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
            int Read(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return new Texture2D(Read(16), Read(20));
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException("Could not create sprite: the rect lies outside the texture");
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Renderer : Behaviour { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class Animation : Behaviour
    {
        public string playing;
        public bool isPlaying => playing != null;
        /// <summary>
        /// Always reports success, even for a name that matches no clip, where Unity returns false
        /// for such a name.
        /// </summary>
        public bool Play(string animation) { playing = animation; return true; }
        public void Stop(string animation) { if (playing == animation) playing = null; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector3 a = transform.TransformPoint(offset), b = other.transform.TransformPoint(other.offset);
            Vector3 sa = transform.lossyScale, sb = other.transform.lossyScale;
            return Math.Abs(a.x - b.x) * 2 < Math.Abs(size.x * sa.x) + Math.Abs(other.size.x * sb.x)
                && Math.Abs(a.y - b.y) * 2 < Math.Abs(size.y * sa.y) + Math.Abs(other.size.y * sb.y);
        }
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }
        internal static bool Ignored(int a, int b) => ignored.Contains((Math.Min(a, b), Math.Max(a, b)));
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loads by name through the start's scene setup: the current scene's objects go,
    /// those kept with DontDestroyOnLoad stay.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.ActiveScene };
        public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Host.RequestLoad(sceneName, op);
            return op;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>The leaderboard service's stand-in: the local user signs in, scores are kept a
    /// board, and the board is printed.</summary>
    public static class Social
    {
        class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName => SystemInfo.deviceName;
            public string id => SystemInfo.deviceUniqueIdentifier;
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Host.Post(() => callback?.Invoke(true));
            }
        }

        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
        static LocalUser user = new LocalUser();
        public static SocialPlatforms.ILocalUser localUser => user;

        static Social() { Host.Resetting += () => { user = new LocalUser(); boards.Clear(); }; }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                if (!boards.ContainsKey(board)) boards[board] = new Dictionary<string, long>();
                boards[board][user.userName] = score;
            }
            Host.Post(() => callback?.Invoke(ok));
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboards:" + (boards.Count == 0 ? " none" : ""));
            foreach (var b in boards)
                foreach (var s in b.Value.OrderByDescending(s => s.Value))
                    Console.WriteLine("  " + b.Key + ": " + s.Key + " " + s.Value);
        }
    }
}
