// The stand-in server, for every outside service the game talks to, listening on 127.0.0.1 only:
// - the multiplayer relay (TCP, one JSON object a line): lobby, rooms, properties, events, friends;
// - the Graph (HTTP /graph/): sign-in of a user of the data file, /me, pictures, friends, app requests;
// - the game's own server (HTTP /api/): users, coins and notifications, answering ServerResponse JSON;
// - push delivery (HTTP /push/poll) and the connectivity check (HTTP /).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class StandInServer
{
    class Client
    {
        public string UserId, Name = "";
        public int Actor;
        public Room Room;
        public JsonObject Props = new JsonObject();
        public StreamWriter Writer;
        public TcpClient Socket;
    }

    class Room
    {
        public string Name;
        public int MaxPlayers, NextActor = 1;
        public bool IsOpen = true, IsVisible = true;
        public JsonObject Props = new JsonObject();
        public List<Client> Players = new List<Client>();
    }

    class User
    {
        public string UniqueId, FacebookId, PlayerId, Name, DeviceType;
        public int Coins;
        public long Seen;
    }

    readonly object gate = new object();
    readonly List<Client> clients = new List<Client>();
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
    readonly Dictionary<string, JsonObject> requests = new Dictionary<string, JsonObject>();
    readonly Dictionary<string, User> users = new Dictionary<string, User>();
    readonly Dictionary<string, List<JsonObject>> pushQueue = new Dictionary<string, List<JsonObject>>();
    readonly JsonArray people;
    readonly byte[] picture;
    readonly TcpListener relay;
    readonly HttpListener web;
    int nextRequest = 1;
    volatile bool running = true;

    public int RelayPort => ((IPEndPoint)relay.LocalEndpoint).Port;

    public StandInServer(int httpPort, int relayPort, string dataDir)
    {
        people = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "users.json"))).AsArray();
        picture = File.ReadAllBytes(Path.Combine(dataDir, "blank.png"));
        relay = new TcpListener(IPAddress.Loopback, relayPort);
        relay.Start();
        web = new HttpListener();
        web.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        web.Start();
        new Thread(AcceptRelay) { IsBackground = true }.Start();
        new Thread(AcceptWeb) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        running = false;
        relay.Stop();
        web.Close();
        lock (gate) foreach (Client c in clients.ToList()) c.Socket.Close();
    }

    static void Log(string line) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + line);

    // ---- relay ----

    void AcceptRelay()
    {
        while (running)
        {
            TcpClient socket;
            try { socket = relay.AcceptTcpClient(); } catch (Exception) { return; }
            new Thread(() => Serve(socket)) { IsBackground = true }.Start();
        }
    }

    void Serve(TcpClient socket)
    {
        var c = new Client { Socket = socket, Writer = new StreamWriter(socket.GetStream()) { AutoFlush = true } };
        var reader = new StreamReader(socket.GetStream());
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
                lock (gate) Handle(c, JsonNode.Parse(line).AsObject());
        }
        catch (Exception) { }
        lock (gate)
        {
            if (clients.Remove(c)) Log("relay: " + c.Name + " (" + c.UserId + ") disconnected");
            Leave(c);
        }
        socket.Close();
    }

    static void Send(Client c, JsonObject msg)
    {
        try { c.Writer.WriteLine(msg.ToJsonString()); } catch (Exception) { }
    }

    static void Send(Client c, string ev, JsonObject msg = null)
    {
        msg = msg ?? new JsonObject();
        msg["ev"] = ev;
        Send(c, msg);
    }

    static void ToRoom(Room r, string ev, JsonObject msg, Client except = null)
    {
        foreach (Client p in r.Players.Where(p => p != except)) Send(p, ev, (JsonObject)msg.DeepClone());
    }

    static JsonObject Describe(Client c) => new JsonObject { ["id"] = c.Actor, ["name"] = c.Name, ["userId"] = c.UserId, ["props"] = c.Props.DeepClone() };

    void Handle(Client c, JsonObject m)
    {
        string op = (string)m["op"];
        if (op != "hello" && c.UserId == null) return;
        if (op != "hello" && m["name"] != null) c.Name = (string)m["name"];
        switch (op)
        {
            case "hello":
                c.Name = (string)m["name"] ?? "";
                if ((string)m["authType"] == "Facebook")
                {
                    string token = (string)m["token"] ?? "";
                    if (!tokens.TryGetValue(token, out string owner) || owner != (string)m["userId"])
                    {
                        Send(c, "authFailed", new JsonObject { ["message"] = "Facebook authentication failed" });
                        c.Socket.Close();
                        return;
                    }
                }
                c.UserId = (string)m["userId"] ?? Guid.NewGuid().ToString("N");
                clients.Add(c);
                Log("relay: " + c.Name + " (" + c.UserId + ") connected");
                Send(c, "welcome", new JsonObject { ["userId"] = c.UserId });
                break;
            case "setName":
                c.Name = (string)m["name"] ?? "";
                if (c.Room != null) ToRoom(c.Room, "name", new JsonObject { ["id"] = c.Actor, ["name"] = c.Name }, c);
                break;
            case "joinLobby":
                Send(c, "joinedLobby");
                break;
            case "joinRandom":
                Room open = rooms.Values.FirstOrDefault(r => r.IsOpen && r.IsVisible && !Full(r));
                if (open == null) Send(c, "joinRandomFailed", new JsonObject { ["message"] = "No match found" });
                else Join(c, open, false);
                break;
            case "create":
            case "joinOrCreate":
                string name = (string)m["room"] ?? Guid.NewGuid().ToString("N");
                if (rooms.TryGetValue(name, out Room existing))
                {
                    if (op == "create") Send(c, "createFailed", new JsonObject { ["message"] = "A game with the specified id already exist." });
                    else if (!existing.IsOpen || Full(existing)) Send(c, "joinFailed", new JsonObject { ["message"] = "Game closed or full" });
                    else Join(c, existing, false);
                    break;
                }
                var room = new Room { Name = name, MaxPlayers = (int)m["maxPlayers"], IsOpen = (bool)m["isOpen"], IsVisible = (bool)m["isVisible"] };
                rooms[name] = room;
                Log("relay: room " + name + " created by " + c.Name);
                Join(c, room, true);
                break;
            case "leave":
                Leave(c);
                Send(c, "left");
                break;
            case "setRoom":
                if (c.Room != null) c.Room.IsOpen = (bool)m["isOpen"];
                break;
            case "setRoomProps":
                if (c.Room == null) break;
                foreach (var kv in m["props"].AsObject()) c.Room.Props[kv.Key] = kv.Value?.DeepClone();
                ToRoom(c.Room, "roomProps", new JsonObject { ["props"] = m["props"].DeepClone() });
                break;
            case "setPlayerProps":
                if (c.Room == null) break;
                foreach (var kv in m["props"].AsObject()) c.Props[kv.Key] = kv.Value?.DeepClone();
                ToRoom(c.Room, "playerProps", new JsonObject { ["id"] = c.Actor, ["props"] = m["props"].DeepClone() });
                break;
            case "raise":
                if (c.Room == null) break;
                Log("relay: event " + m["code"] + " from " + c.Name + ": " + m["content"]);
                ToRoom(c.Room, "event", new JsonObject { ["code"] = m["code"]?.DeepClone(), ["content"] = m["content"]?.DeepClone(), ["sender"] = c.Actor }, c);
                break;
            case "findFriends":
                var list = new JsonArray();
                foreach (JsonNode id in m["ids"].AsArray())
                {
                    Client f = clients.FirstOrDefault(x => x.UserId == (string)id);
                    list.Add(new JsonObject { ["userId"] = (string)id, ["online"] = f != null, ["room"] = f?.Room?.Name });
                }
                Send(c, "friends", new JsonObject { ["list"] = list });
                break;
        }
    }

    static bool Full(Room r) => r.MaxPlayers > 0 && r.Players.Count >= r.MaxPlayers;

    void Join(Client c, Room r, bool created)
    {
        Leave(c);
        c.Actor = r.NextActor++;
        c.Props = new JsonObject();
        r.Players.Add(c);
        c.Room = r;
        Log("relay: " + c.Name + " joined room " + r.Name + " (" + r.Players.Count + "/" + r.MaxPlayers + ")");
        Send(c, "joined", new JsonObject
        {
            ["room"] = r.Name, ["maxPlayers"] = r.MaxPlayers, ["created"] = created, ["actor"] = c.Actor,
            ["props"] = r.Props.DeepClone(), ["players"] = new JsonArray(r.Players.Select(p => (JsonNode)Describe(p)).ToArray()),
        });
        ToRoom(r, "playerJoined", new JsonObject { ["player"] = Describe(c) }, c);
    }

    void Leave(Client c)
    {
        Room r = c.Room;
        if (r == null) return;
        r.Players.Remove(c);
        c.Room = null;
        Log("relay: " + c.Name + " left room " + r.Name);
        ToRoom(r, "playerLeft", new JsonObject { ["id"] = c.Actor });
        if (r.Players.Count == 0) rooms.Remove(r.Name);
    }

    // ---- HTTP ----

    void AcceptWeb()
    {
        while (running)
        {
            HttpListenerContext ctx;
            try { ctx = web.GetContext(); } catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
        }
    }

    void Answer(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string path = req.Url.AbsolutePath.TrimEnd('/');
        string body = new StreamReader(req.InputStream).ReadToEnd();
        int status = 200;
        string type = "application/json";
        byte[] output;
        try
        {
            lock (gate)
            {
                if (path.StartsWith("/graph/")) output = Graph(req.HttpMethod, path.Substring(7), req, body, ref status, ref type);
                else if (path.StartsWith("/api/")) output = Api(path.Substring(5), body);
                else if (path == "/push/poll") output = Poll(req.QueryString["device"]);
                else if (path == "") { output = Encoding.UTF8.GetBytes("ok"); type = "text/plain"; }
                else { status = 404; output = Json(new JsonObject { ["error"] = "not found" }); }
            }
        }
        catch (Exception e) { status = 400; output = Json(new JsonObject { ["error"] = new JsonObject { ["message"] = e.Message } }); }
        if (path != "/push/poll" && path != "") Log("http: " + req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.OutputStream.Write(output, 0, output.Length);
        ctx.Response.Close();
    }

    static byte[] Json(JsonNode n) => Encoding.UTF8.GetBytes(n.ToJsonString());

    JsonObject Person(string id) => people.Select(p => p.AsObject()).FirstOrDefault(p => (string)p["id"] == id);
    static string FullName(JsonObject p) => p["first_name"] + " " + p["last_name"];

    byte[] Graph(string method, string path, HttpListenerRequest req, string body, ref int status, ref string type)
    {
        if (path == "login")
        {
            // Signing in needs only a user id from the data file and hands out a token, with no
            // OAuth dialog or password as the real Graph API would ask.
            JsonObject p = Person(req.QueryString["user"]) ?? throw new InvalidOperationException("Unknown user");
            string token = "token-" + Guid.NewGuid().ToString("N");
            tokens[token] = (string)p["id"];
            return Json(new JsonObject { ["access_token"] = token, ["user_id"] = p["id"].DeepClone() });
        }
        if (!tokens.TryGetValue(req.QueryString["access_token"] ?? "", out string me))
            throw new InvalidOperationException("Invalid OAuth access token.");
        string[] parts = path.Split('/');
        string who = parts[0] == "me" ? me : parts[0];
        JsonObject person = Person(who);

        if (parts.Length == 2 && parts[1] == "picture" && person != null)
        {
            type = "image/png";
            // Every user gets the same blank picture from the data folder, where the Graph API
            // returns each user's own profile picture.
            return picture;
        }
        if (parts.Length == 2 && parts[1] == "friends" && person != null)
        {
            var data = new JsonArray(person["friends"].AsArray().Select(f => Person((string)f)).Where(f => f != null)
                .Select(f => (JsonNode)new JsonObject { ["id"] = f["id"].DeepClone(), ["name"] = FullName(f) }).ToArray());
            return Json(new JsonObject { ["data"] = data });
        }
        if (parts.Length == 2 && parts[1] == "apprequests" && method == "POST" && person != null)
        {
            var form = body.Split('&').Where(s => s.Contains('=')).ToDictionary(s => WebUtility.UrlDecode(s.Split('=')[0]), s => WebUtility.UrlDecode(s.Split('=')[1]));
            string id = (nextRequest++).ToString();
            var to = new JsonArray();
            foreach (string friend in person["friends"].AsArray().Select(f => (string)f))
            {
                requests[id + "_" + friend] = new JsonObject
                {
                    ["id"] = id + "_" + friend, ["message"] = form.GetValueOrDefault("message"), ["data"] = form.GetValueOrDefault("data"),
                    ["from"] = new JsonObject { ["id"] = me, ["name"] = FullName(person) }, ["to"] = friend,
                };
                to.Add(friend);
            }
            Log("graph: app request " + id + " from " + me + " to " + to.ToJsonString());
            return Json(new JsonObject { ["request"] = id, ["to"] = to });
        }
        if (parts.Length == 1 && person != null)
        {
            var answer = new JsonObject { ["id"] = person["id"].DeepClone() };
            foreach (string field in (req.QueryString["fields"] ?? "name").Split(','))
                answer[field] = field == "name" ? FullName(person) : person[field]?.DeepClone();
            return Json(answer);
        }
        if (parts.Length == 1 && requests.TryGetValue(who, out JsonObject request) && (string)request["to"] == me)
        {
            if (method == "DELETE") { requests.Remove(who); return Json(new JsonObject { ["success"] = true }); }
            return Json(request);
        }
        status = 404;
        return Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Unsupported get request: " + path } });
    }

    static readonly JsonSerializerOptions fields = new JsonSerializerOptions { IncludeFields = true };

    static byte[] Response(string status, User data, string error) =>
        Json(new JsonObject { ["Status"] = status, ["Data"] = data == null ? null : JsonSerializer.SerializeToNode(data, fields), ["Error"] = error });

    byte[] Api(string path, string body)
    {
        if (path == "users") return Json(JsonSerializer.SerializeToNode(users.Values.ToList(), fields));
        JsonObject m = JsonNode.Parse(body).AsObject();
        switch (path)
        {
            case "checkuser":
                string uid = (string)m["UniqueId"];
                if (!users.TryGetValue(uid, out User u)) users[uid] = u = new User { UniqueId = uid };
                u.Seen = DateTime.UtcNow.Ticks;
                u.FacebookId = (string)m["FacebookId"]; u.PlayerId = (string)m["PlayerId"]; u.Name = (string)m["Name"]; u.DeviceType = (string)m["DeviceType"];
                Log("api: user " + uid + " (" + u.Name + ", facebook " + u.FacebookId + ") registered, coins " + u.Coins);
                return Response("Success", u, null);
            case "updatecoins":
                if (!users.TryGetValue((string)m["UniqueId"], out User c)) return Response("Error", null, "User not found");
                c.Coins = (int)m["Coins"];
                Log("api: coins of " + c.UniqueId + " (" + c.Name + ") now " + c.Coins);
                return Response("Success", c, null);
            case "notification":
                // A player signed in on several devices gets it on the last one used.
                User to = users.Values.Where(x => x.FacebookId == (string)m["ToId"]).OrderBy(x => x.Seen).LastOrDefault();
                if (to == null) return Response("Error", null, "Friend not registered");
                User from = users.Values.Where(x => x.FacebookId == (string)m["FromId"]).OrderBy(x => x.Seen).LastOrDefault();
                var note = new JsonObject
                {
                    ["Title"] = m["Title"]?.DeepClone(), ["Message"] = m["Message"]?.DeepClone(),
                    ["Data"] = new JsonObject { ["FromId"] = m["FromId"]?.DeepClone(), ["RoomId"] = m["RoomId"]?.DeepClone(), ["SenderName"] = from?.Name },
                };
                if (!pushQueue.ContainsKey(to.PlayerId)) pushQueue[to.PlayerId] = new List<JsonObject>();
                pushQueue[to.PlayerId].Add(note);
                Log("api: notification '" + m["Title"] + "' for " + to.Name + " on device " + to.PlayerId);
                return Response("Success", to, null);
        }
        throw new InvalidOperationException("Unknown call " + path);
    }

    byte[] Poll(string device)
    {
        var list = pushQueue.TryGetValue(device ?? "", out var q) ? q : new List<JsonObject>();
        pushQueue.Remove(device ?? "");
        return Json(new JsonArray(list.Select(n => (JsonNode)n).ToArray()));
    }

    public static void Main(string[] args)
    {
        int http = 7070, port = 5055;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--http") http = int.Parse(args[i + 1]);
            if (args[i] == "--relay") port = int.Parse(args[i + 1]);
        }
        new StandInServer(http, port, AppContext.BaseDirectory);
        Log("stand-in server: http://127.0.0.1:" + http + "/ and relay 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}
