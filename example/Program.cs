// The start: applies the device's settings, opens LogoScreen, runs frames in real time and turns
// typed commands (from the keyboard or a pipe) into the player's input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EngineStandIn;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start-up options with defaults that stay unless Parse meets their key; Player copies them into
/// engine state before the first scene loads.
/// </summary>
public class Settings
{
    public string device = "player1";
    public string fbUser = "";
    public string server = "http://127.0.0.1:7070/";
    public string relay = "127.0.0.1:5055";
    public string applink = "";
    public string prefsDir = "devices";
    public string scene = "LogoScreen";
    public int width = 480, height = 854;

    public static Settings Parse(string[] args)
    {
        var s = new Settings();
        // Arguments are read in key-value pairs, so "--device p2 --screen 320x480" sets device,
        // width and height; a last key with no value after it is never read.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string v = args[i + 1];
            switch (args[i])
            {
                case "--device": s.device = v; break;
                case "--fb-user": s.fbUser = v; break;
                // Adds a missing trailing slash so Player can append graph/ straight onto the
                // server value.
                case "--server": s.server = v.EndsWith("/") ? v : v + "/"; break;
                case "--relay": s.relay = v; break;
                case "--applink": s.applink = v; break;
                case "--prefs": s.prefsDir = v; break;
                case "--scene": s.scene = v; break;
                // Expects WIDTHxHEIGHT; a value with no 'x' throws IndexOutOfRangeException and a
                // non-number throws FormatException, either of which ends start-up before any
                // frame.
                case "--screen": s.width = int.Parse(v.Split('x')[0]); s.height = int.Parse(v.Split('x')[1]); break;
                // An unknown key stops start-up, so a misspelt option cannot silently run with its
                // default.
                default: throw new ArgumentException("Unknown setting " + args[i]);
            }
        }
        return s;
    }
}

/// <summary>
/// Steps the engine one fixed frame at a time and turns text commands into simulated clicks, drags,
/// swipes and input state, stepping frames after each change so it is taken in.
/// </summary>
public class Player
{
    public const float FrameTime = 1f / 30f;
    readonly bool realTime;
    readonly Stopwatch clock = Stopwatch.StartNew();
    long frames;

    /// <summary>
    /// Host is reset first, and every setting plus the Scenes.Build hook is in place before the
    /// first scene is requested; realTime false runs frames as fast as they compute.
    /// </summary>
    public Player(Settings s, bool realTime)
    {
        this.realTime = realTime;
        Host.Reset();
        string prefs = null;
        if (s.prefsDir != null)
        {
            Directory.CreateDirectory(s.prefsDir);
            // With the default settings this is devices/player1.prefs, one file per device name.
            prefs = Path.Combine(s.prefsDir, s.device + ".prefs");
        }
        PlayerPrefs.Open(prefs);
        SystemInfo.deviceUniqueIdentifier = s.device;
        SystemInfo.deviceName = s.device;
        FB.DeviceUser = s.fbUser;
        FB.GraphUrl = s.server + "graph/";
        FB.LaunchUrl = s.applink;
        // The relay must be host:port; without a colon, reading index 1 throws.
        PhotonNetwork.ServerAddress = s.relay.Split(':')[0];
        PhotonNetwork.ServerPort = int.Parse(s.relay.Split(':')[1]);
        Screen.width = s.width;
        Screen.height = s.height;
        Scenes.settings = s;
        Host.BuildScene = Scenes.Build;
        SceneManager.LoadScene(s.scene);
    }

    public void Frame()
    {
        if (realTime)
        {
            // Frame number frames is due frames/30 s after the clock started: at frames = 30 with
            // 900 ms elapsed it sleeps 100 ms. When behind, due is zero or less and frames run
            // back to back until they catch up.
            long due = (long)(frames * FrameTime * 1000) - clock.ElapsedMilliseconds;
            if (due > 0) Thread.Sleep((int)due);
        }
        frames++;
        Host.Step(FrameTime);
    }

    public void Wait(float seconds)
    {
        // 1 second gives 30 frames; the 1e-4 margin stops float drift in t from adding a 31st. A
        // quit request ends the wait early, and 0 seconds steps none.
        for (float t = 0; t < seconds - 1e-4f && !Host.QuitRequested; t += FrameTime) Frame();
    }

    /// <summary>Steps frames until the condition holds; false when the time runs out first.</summary>
    public bool WaitFor(Func<bool> condition, float seconds = 20f)
    {
        // Giving up needs more than seconds of frame time and also over one real second, so a zero
        // limit still steps for a real second; a condition already true returns without any frame.
        var limit = Stopwatch.StartNew();
        for (float t = 0; !condition(); t += FrameTime)
        {
            if (t > seconds && limit.Elapsed.TotalSeconds > 1) return false;
            Frame();
            if (!realTime) Thread.Yield();
        }
        return true;
    }

    // ---- finding and showing objects ----

    /// <summary>A root and a path below it ("MainBGCanvas/Background"), or else any object of that name.</summary>
    public GameObject Find(string path)
    {
        // Split only once, so everything after the first slash stays one path for Transform.Find.
        string[] parts = path.Split(new[] { '/' }, 2);
        foreach (GameObject root in Host.Roots().Where(r => r.name == parts[0]))
        {
            Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            if (t != null) return t.gameObject;
        }
        // Fallback: only the last name counts, searched under every root including inactive
        // objects; an active match wins, then any match, else null.
        string name = path.Split('/').Last();
        var all = Host.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Where(t => t.name == name).ToList();
        return (all.FirstOrDefault(t => t.gameObject.activeInHierarchy) ?? all.FirstOrDefault())?.gameObject;
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    public string Show(GameObject g)
    {
        var sb = new StringBuilder();
        sb.Append(PathOf(g.transform)).Append(": ").Append(g.activeInHierarchy ? "active" : g.activeSelf ? "active (parent inactive)" : "inactive")
          .Append(" position=").Append(g.transform.position).Append(" scale=").Append(g.transform.localScale)
          .Append(" rotation=").Append(g.transform.eulerAngles);
        foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            sb.Append("\n  ").Append(c.GetType().Name);
            switch (c)
            {
                case Text t: sb.Append(" text='").Append(t.text).Append("'"); break;
                case Image i: sb.Append(" sprite=").Append(i.sprite?.name ?? "none").Append(" fill=").Append(i.fillAmount).Append(" enabled=").Append(i.enabled); break;
                case Button b: sb.Append(" interactable=").Append(b.interactable); break;
                case AudioSource a: sb.Append(" clip=").Append(a.clip?.name ?? "none").Append(" playing=").Append(a.isPlaying).Append(" mute=").Append(a.mute); break;
                case SpriteRenderer r: sb.Append(" enabled=").Append(r.enabled); break;
                // Engine behaviours from Host's assembly that are not scripts show their enabled
                // flag.
                case Behaviour b when b.GetType().Assembly == typeof(Host).Assembly && !(b is MonoBehaviour): sb.Append(" enabled=").Append(b.enabled); break;
            }
            // Scripts list every public instance field of primitive, enum or string type, read by
            // reflection.
            if (c is MonoBehaviour)
                foreach (var f in c.GetType().GetFields().Where(f => !f.IsStatic && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))))
                    sb.Append(" ").Append(f.Name).Append("=").Append(f.GetValue(c));
        }
        return sb.ToString();
    }

    public string Tree(Transform t, string indent = "")
    {
        var sb = new StringBuilder(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + "\n");
        foreach (Transform c in t) sb.Append(Tree(c, indent + "  "));
        return sb.ToString();
    }

    // ---- input ----

    static List<T> Handlers<T>(GameObject g)
    {
        // Returns only the handlers on the nearest level, g itself or a parent, that holds an
        // active, enabled Behaviour implementing T; handlers higher up are not called.
        for (Transform t = g.transform; t != null; t = t.parent)
        {
            List<T> found = t.GetComponents<T>().Where(h => h is Behaviour b && b.isActiveAndEnabled).ToList();
            if (found.Count > 0) return found;
        }
        return new List<T>();
    }

    static void Each<T>(GameObject g, Action<T> call)
    {
        foreach (T h in Handlers<T>(g))
        {
            // A throwing handler goes to Host.Report, and the other handlers and the rest of the
            // gesture still run.
            try { call(h); } catch (Exception e) { Host.Report(e); }
        }
    }

    static bool Hit(GameObject g) => g.activeInHierarchy && g.GetComponents<Collider2D>().Any(c => c.enabled);

    Vector3 ScreenPoint(Vector3 world) => Camera.main != null ? Camera.main.WorldToScreenPoint(world) : world;

    public void Click(GameObject g)
    {
        var data = new PointerEventData();
        // mouse is decided before any handler runs, so a handler that switches the collider off
        // still gets the up messages.
        Input.mousePosition = ScreenPoint(g.transform.position);
        bool mouse = Hit(g);
        Each<IPointerDownHandler>(g, h => h.OnPointerDown(data));
        if (mouse) Host.Send(g, "OnMouseDown");
        Frame();
        Each<IPointerUpHandler>(g, h => h.OnPointerUp(data));
        if (mouse) { Host.Send(g, "OnMouseUp"); Host.Send(g, "OnMouseUpAsButton"); }
        Each<IPointerClickHandler>(g, h => h.OnPointerClick(data));
        Frame();
    }

    public void Drag(GameObject g, GameObject target)
    {
        Vector3 from = g.transform.position, to = target.transform.position;
        Input.mousePosition = ScreenPoint(from);
        bool mouse = Hit(g);
        if (mouse) Host.Send(g, "OnMouseDown");
        Frame();
        // Across first, then straight up or down onto the target, as a hand moves a card.
        Vector3 corner = new Vector3(to.x, from.y, from.z);
        for (int i = 1; i <= 10; i++)
        {
            // For example from (0,0) to (2,3) the corner is (2,0): step 3 is at (1.2,0) and step 8
            // at (2,1.8).
            Input.mousePosition = ScreenPoint(i <= 5 ? Vector3.Lerp(from, corner, i / 5f) : Vector3.Lerp(corner, to, (i - 5) / 5f));
            // Drag and up messages stop once g compares equal to null, while the cursor keeps
            // moving; without an enabled collider only the cursor moves.
            if (mouse && !g.Equals(null)) Host.Send(g, "OnMouseDrag");
            Frame();
        }
        Frame();
        if (mouse && !g.Equals(null)) Host.Send(g, "OnMouseUp");
        Frame();
    }

    public void Swipe(GameObject g, float dx)
    {
        var data = new PointerEventData();
        Each<IPointerDownHandler>(g, h => h.OnPointerDown(data));
        Frame();
        for (int i = 0; i < 10; i++)
        {
            // A tenth of dx per frame over ten frames: dx = 5 gives 0.5 each. The axis is zeroed
            // before end-drag so later frames see no motion; the cursor position is left as it
            // was.
            Input.SetAxis("Mouse X", dx / 10);
            Each<IDragHandler>(g, h => h.OnDrag(data));
            Frame();
        }
        Input.SetAxis("Mouse X", 0);
        Each<IEndDragHandler>(g, h => h.OnEndDrag(data));
        Each<IPointerUpHandler>(g, h => h.OnPointerUp(data));
        Frame();
    }

    public void Pause(bool paused)
    {
        // Copied to a list first so objects the handlers create or remove cannot disturb the loop;
        // inactive objects are included.
        foreach (MonoBehaviour mb in Host.Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
            Host.Call(mb, "OnApplicationPause", paused);
        Frame();
    }

    public const string Help = "commands: click PATH | drag PATH TARGET | swipe PATH DX | type PATH TEXT | mouse X Y | axis NAME VALUE | "
        + "press NAME | release NAME | wait SECONDS | show PATH | tree [PATH] | scene NAME | pause | resume | quit";

    public void Execute(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // click, show and tree rejoin the rest into one path, so "click Main Camera" finds the
        // camera; type takes a one-word path and joins the words after it as the text.
        if (w[0] == "click" || w[0] == "show" || w[0] == "tree") w = new[] { w[0] }.Concat(w.Length > 1 ? new[] { string.Join(" ", w.Skip(1)) } : new string[0]).ToArray();
        GameObject Need(int i)
        {
            GameObject g = w.Length > i ? Find(w[i]) : null;
            if (g == null) throw new ArgumentException("no object " + (w.Length > i ? w[i] : "named"));
            return g;
        }
        // Invariant culture, so "0.5" parses the same on every system locale.
        float Number(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        try
        {
            switch (w[0])
            {
                case "click": Click(Need(1)); break;
                case "drag": Drag(Need(1), Need(2)); break;
                case "swipe": Swipe(Need(1), Number(2)); break;
                case "type": Need(1).GetComponentInChildren<Text>(true).text = string.Join(" ", w.Skip(2)); Frame(); break;
                case "mouse": Input.mousePosition = new Vector3(Number(1), Number(2), 0); Frame(); break;
                case "axis": Input.SetAxis(w[1], Number(2)); Frame(); break;
                case "press": Input.SetButton(w[1], true); Frame(); break;
                case "release": Input.SetButton(w[1], false); Frame(); break;
                case "wait": Wait(Number(1)); break;
                case "show": Console.WriteLine(Show(Need(1))); break;
                case "tree": Console.Write(w.Length > 1 ? Tree(Need(1).transform) : string.Concat(Host.Roots().Select(r => Tree(r.transform)))); break;
                case "scene": SceneManager.LoadScene(w[1]); Frame(); break;
                case "pause": Pause(true); break;
                case "resume": Pause(false); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            // Only bad arguments, bad numbers and missing words are answered with a message and
            // the help; other exceptions leave Execute.
            Console.WriteLine("? " + e.Message + "\n" + Help);
        }
    }

    public static void Main(string[] args)
    {
        var player = new Player(Settings.Parse(args), true);
        var lines = new BlockingCollection<string>();
        // Lines are read on a background thread so a blocking ReadLine never holds up frames or
        // keeps the process alive; CompleteAdding marks the end of input.
        new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // Input ending with an empty queue requests quit, so every piped command runs first;
        // frames run only while no command waits, plus those each command steps itself.
        while (!Host.QuitRequested)
        {
            if (lines.TryTake(out string line))
            {
                Console.WriteLine("> " + line);
                player.Execute(line);
            }
            else if (lines.IsCompleted) Application.Quit();
            else player.Frame();
        }
        player.Frame();
    }
}
