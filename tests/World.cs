using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using EngineStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One player's game, built through the example's own setup, with time stepped, not slept.</summary>
public sealed class World : IDisposable
{
    static StandInServer server;
    public static int HttpPort, RelayPort;
    public readonly Player P;
    public readonly Settings S;

    /// <summary>
    /// Binding to port 0 lets the OS choose an unused port; the listener is stopped at once so the
    /// server can bind that number itself.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public static void StartServer()
    {
        // Only the first call creates the server, so every later World, Peer and Http call reuses
        // the same two ports.
        if (server != null) return;
        HttpPort = FreePort();
        RelayPort = FreePort();
        server = new StandInServer(HttpPort, RelayPort, AppContext.BaseDirectory);
    }

    public World(string scene = "LogoScreen", string fbUser = "", string applink = "", string device = null, bool server = true, int width = 480, int relayPort = 0, string prefsDir = null)
    {
        StartServer();
        // With server false, the game gets a fresh port that nothing listens on. The relay is an
        // explicit relayPort if one is given, then the shared relay, then an unused port. Without
        // a device, each World gets a distinct one such as "test-" plus eight hex digits of a new
        // GUID.
        S = new Settings
        {
            device = device ?? "test-" + Guid.NewGuid().ToString("N").Substring(0, 8), fbUser = fbUser, applink = applink, prefsDir = prefsDir, scene = scene,
            server = "http://127.0.0.1:" + (server ? HttpPort : FreePort()) + "/", relay = "127.0.0.1:" + (relayPort != 0 ? relayPort : server ? RelayPort : FreePort()), width = width,
        };
        // A new process: the game's own statics start over.
        foreach (var (type, field, value) in new (System.Type, string, object)[] {
            (typeof(Purchaser), "m_StoreController", null), (typeof(Purchaser), "m_StoreExtensionProvider", null),
            (typeof(tutorialTouch), "counttutorial", 0), (typeof(tutorialTouch), "Istouch", false), (typeof(NotificationManager), "openedByNotificationClick", false) })
            type.GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);
        // The Player is built only after the statics above are reset, so it starts as if in a new
        // process.
        P = new Player(S, false);
        Host.SynchronousIO = true;
    }

    public World ToMainScreen()
    {
        // Waits, with a limit of 40, until the main screen is active and its ObjectManager has a
        // loading object, then lets half a second more pass.
        Assert.True(P.WaitFor(() => Host.ActiveScene == "MainScreen" && ObjectManager.Instance != null && ObjectManager.Instance.loadingObj != null, 40));
        P.Wait(0.5f);
        return this;
    }

    /// <summary>
    /// A missing object fails the test with its path, rather than with a null reference later on.
    /// </summary>
    public GameObject Find(string path) => P.Find(path) ?? throw new Xunit.Sdk.XunitException("no object " + path);
    public void Click(string path) => P.Click(Find(path));
    /// <summary>
    /// Passing true also searches inactive children.
    /// </summary>
    public string Text(string path) => Find(path).GetComponentInChildren<UnityEngine.UI.Text>(true).text;
    public bool Active(string path) => Find(path).activeInHierarchy;
    public void Wait(float seconds) => P.Wait(seconds);
    public void Until(Func<bool> condition, float seconds = 20) => Assert.True(P.WaitFor(condition, seconds), "timed out");

    /// <summary>What the game prints while the action runs.</summary>
    public static string Printed(Action action)
    {
        // The finally block restores the previous writer even if the action throws, so later
        // output is not captured.
        TextWriter was = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { action(); }
        finally { Console.SetOut(was); }
        return sw.ToString();
    }

    /// <summary>A call to the stand-in server, as another device would make it.</summary>
    public static JsonNode Http(string path, string json = null)
    {
        StartServer();
        using var http = new System.Net.Http.HttpClient();
        string url = "http://127.0.0.1:" + HttpPort + "/" + path;
        // A GET is sent when no body is given and a POST otherwise. The reply body is parsed as
        // JSON whatever its status.
        var answer = json == null ? http.GetAsync(url).Result : http.PostAsync(url, new System.Net.Http.StringContent(json)).Result;
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
    }

    public void Dispose()
    {
        Host.Reset();
        PlayerPrefs.Open(null);
    }
}

/// <summary>The other player, as a second connection to the relay that sends what the game's code sends.</summary>
public sealed class Peer : IDisposable
{
    readonly TcpClient socket = new TcpClient();
    readonly StreamWriter writer;
    readonly List<JsonObject> inbox = new List<JsonObject>();

    public Peer(string name = "peer", string userId = null, int port = 0)
    {
        World.StartServer();
        socket.Connect("127.0.0.1", port != 0 ? port : World.RelayPort);
        writer = new StreamWriter(socket.GetStream()) { AutoFlush = true };
        var reader = new StreamReader(socket.GetStream());
        // The background thread does not keep the process alive. It ends when the stream closes or
        // a read throws, for example after Dispose.
        new Thread(() =>
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (inbox) inbox.Add(JsonNode.Parse(line).AsObject());
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        // The first message sent names this peer to the relay.
        Send("hello", new JsonObject { ["name"] = name, ["userId"] = userId });
    }

    public void Send(string op, JsonObject m = null)
    {
        m = m ?? new JsonObject();
        // Any op already in m is overwritten. AutoFlush sends each line at once.
        m["op"] = op;
        writer.WriteLine(m.ToJsonString());
    }

    public void Raise(int code, string content) => Send("raise", new JsonObject { ["code"] = code, ["content"] = content });

    public JsonObject Got(string ev, Func<JsonObject, bool> match = null)
    {
        // The inbox is never cleared, so this returns the earliest matching message, even one an
        // earlier check already found.
        lock (inbox) return inbox.FirstOrDefault(m => (string)m["ev"] == ev && (match == null || match(m)));
    }

    public List<JsonObject> All(string ev)
    {
        lock (inbox) return inbox.Where(m => (string)m["ev"] == ev).ToList();
    }

    public void Dispose() => socket.Close();
}
