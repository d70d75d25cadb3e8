// Stand-in for the multiplayer client (PhotonNetwork, PhotonPlayer, Room, Photon.PunBehaviour and
// their option types): a TCP client of the relay in stubs/Server, speaking one JSON object a line.
// Answers arrive on the engine's frame and reach every active PunBehaviour's callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using EngineStandIn;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>Custom properties; a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object v) ? v : null;
            set => base[key] = value;
        }
    }
}

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnUpdatedFriendList() { }
    }
}

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }
public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServerLogic, InvalidAuthentication, DisconnectByClientTimeout }
public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, None = byte.MaxValue }

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string UserId;
    public readonly Dictionary<string, string> AuthParameters = new Dictionary<string, string>();
    public void AddAuthParameter(string key, string value) => AuthParameters[key] = value;
}

public class TypedLobby
{
    public string Name = "";
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public int PlayerTtl;
    public bool PublishUserId;
    public bool IsOpen = true;
    public bool IsVisible = true;
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public class FriendInfo
{
    public string Name { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
    public bool IsInRoom => IsOnline && !string.IsNullOrEmpty(Room);
}

public delegate void EventCallback(byte eventCode, object content, int senderId);

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName { get; set; } = "";
    public string UserId { get; internal set; }
    public bool IsLocal { get; internal set; }
    public Hashtable CustomProperties { get; } = new Hashtable();

    /// <summary>The next other player in the room, by number, round; null when alone.</summary>
    public PhotonPlayer GetNext()
    {
        if (PhotonNetwork.room == null) return null;
        List<PhotonPlayer> others = PhotonNetwork.room.players.Where(p => p != this).OrderBy(p => p.ID).ToList();
        return others.FirstOrDefault(p => p.ID > ID) ?? others.FirstOrDefault();
    }

    public void SetCustomProperties(Hashtable props)
    {
        foreach (var kv in props) CustomProperties[kv.Key] = kv.Value;
        if (PhotonNetwork.inRoom) PhotonNetwork.Send("setPlayerProps", new JsonObject { ["id"] = ID, ["props"] = PhotonNetwork.ToJson(props) });
    }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    bool open = true;
    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public int PlayerCount => players.Count;
    public Hashtable CustomProperties { get; } = new Hashtable();
    public bool IsOpen
    {
        get => open;
        set { open = value; PhotonNetwork.Send("setRoom", new JsonObject { ["isOpen"] = value }); }
    }

    public void SetCustomProperties(Hashtable props)
    {
        foreach (var kv in props) CustomProperties[kv.Key] = kv.Value;
        PhotonNetwork.Send("setRoomProps", new JsonObject { ["props"] = PhotonNetwork.ToJson(props) });
    }
}

public static class PhotonNetwork
{
    /// <summary>The relay's address: a setting of the start, on this machine.</summary>
    public static string ServerAddress = "127.0.0.1";
    public static int ServerPort = 5055;
    public static bool autoJoinLobby = true;
    public static AuthenticationValues AuthValues;
    public static EventCallback OnEventCall;
    public static List<FriendInfo> Friends;
    public static TypedLobby lobby = TypedLobby.Default;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer { IsLocal = true };
    public static Room room { get; private set; }
    public static ConnectionState connectionState { get; private set; }
    public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;
    public static bool insideLobby { get; private set; }
    public static bool connected => connectionState == ConnectionState.Connected;
    public static bool inRoom => room != null;

    static TcpClient socket;
    static StreamWriter writer;
    static int generation, awaiting;
    static readonly HashSet<string> answers = new HashSet<string> { "welcome", "authFailed", "joinedLobby", "joinRandomFailed", "joinFailed", "createFailed", "joined", "left", "friends" };

    static void Await() { Interlocked.Increment(ref awaiting); Host.BeginIO(); }
    static void Answered() { if (Interlocked.Decrement(ref awaiting) >= 0) Host.EndIO(); else Interlocked.Increment(ref awaiting); }

    static PhotonNetwork() { Host.Resetting += () => { Close(false); AuthValues = null; Friends = null; OnEventCall = null; }; }

    public static string playerName
    {
        get => player.NickName;
        set
        {
            player.NickName = value ?? "";
            if (connected) Send("setName", new JsonObject { ["name"] = player.NickName });
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionState != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionStateDetailed);
            return false;
        }
        connectionState = ConnectionState.Connecting;
        connectionStateDetailed = ClientState.ConnectingToMasterserver;
        int gen = ++generation;
        Await();
        var hello = new JsonObject { ["op"] = "hello", ["name"] = player.NickName, ["version"] = gameVersion };
        if (AuthValues != null)
        {
            hello["userId"] = AuthValues.UserId;
            hello["authType"] = AuthValues.AuthType.ToString();
            hello["token"] = AuthValues.AuthParameters.TryGetValue("token", out string t) ? t : null;
        }
        var thread = new Thread(() => Run(gen, hello)) { IsBackground = true };
        thread.Start();
        return true;
    }

    static void Run(int gen, JsonObject hello)
    {
        TcpClient client = new TcpClient();
        StreamReader reader;
        try
        {
            client.Connect(ServerAddress, ServerPort);
            reader = new StreamReader(client.GetStream());
            var w = new StreamWriter(client.GetStream()) { AutoFlush = true };
            Host.Post(() => { if (gen == generation) { socket = client; writer = w; } });
            w.WriteLine(hello.ToJsonString());
        }
        catch (Exception)
        {
            Host.Post(() =>
            {
                if (gen != generation) return;
                Reset();
                Dispatch(p => p.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
                Dispatch(p => p.OnDisconnectedFromPhoton());
            });
            Answered();
            return;
        }
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                JsonObject msg = JsonNode.Parse(line).AsObject();
                Host.Post(() => { if (gen == generation) Handle(msg); });
                if (answers.Contains((string)msg["ev"])) Answered();
            }
        }
        catch (Exception) { }
        Host.Post(() =>
        {
            if (gen != generation) return;
            Close(false);
            Dispatch(p => p.OnConnectionFail(DisconnectCause.DisconnectByServerLogic));
            Dispatch(p => p.OnDisconnectedFromPhoton());
        });
    }

    static void Reset()
    {
        connectionState = ConnectionState.Disconnected;
        connectionStateDetailed = ClientState.Disconnected;
        insideLobby = false;
        room = null;
        socket = null;
        writer = null;
    }

    static void Close(bool callback)
    {
        generation++;
        Host.EndIO(Interlocked.Exchange(ref awaiting, 0));
        try { socket?.Close(); } catch (Exception) { }
        bool was = connectionState != ConnectionState.Disconnected;
        Reset();
        if (callback && was) Dispatch(p => p.OnDisconnectedFromPhoton());
    }

    /// <summary>
    /// Unlike PUN, where OnDisconnectedFromPhoton arrives later from the network thread, here it
    /// fires during this call, and only if the state was not already Disconnected.
    /// </summary>
    public static void Disconnect() => Close(true);

    /// <summary>
    /// Only PunBehaviour subclasses found by the host get callbacks here; PUN sends them by method
    /// name to any MonoBehaviour that defines them.
    /// </summary>
    static void Dispatch(Action<Photon.PunBehaviour> call)
    {
        foreach (Photon.PunBehaviour p in Host.FindAll<Photon.PunBehaviour>())
        {
            try { call(p); } catch (Exception e) { Host.Report(e); }
        }
    }

    internal static void Send(JsonObject msg)
    {
        try { writer?.WriteLine(msg.ToJsonString()); } catch (Exception) { }
    }

    internal static void Send(string op, JsonObject msg)
    {
        msg["op"] = op;
        Send(msg);
    }

    static bool Request(string op, JsonObject msg)
    {
        if (!connected)
        {
            Debug.LogWarning(op + " failed: not connected to the server.");
            return false;
        }
        if (op != "raise") Await();
        msg["name"] = player.NickName;
        Send(op, msg);
        return true;
    }

    public static bool JoinLobby() => Request("joinLobby", new JsonObject());
    public static bool JoinRandomRoom() => Request("joinRandom", new JsonObject());
    /// <summary>
    /// The typed lobby is ignored and only name, MaxPlayers, IsOpen and IsVisible are sent, so
    /// PlayerTtl and PublishUserId have no effect here, unlike in PUN.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby) => Request("create", RoomMessage(roomName, options));
    public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby) => Request("joinOrCreate", RoomMessage(roomName, options));
    public static bool FindFriends(string[] friendsToFind) => Request("findFriends", new JsonObject { ["ids"] = new JsonArray(friendsToFind.Select(f => (JsonNode)f).ToArray()) });

    public static bool LeaveRoom()
    {
        if (!inRoom) return false;
        connectionStateDetailed = ClientState.Leaving;
        return Request("leave", new JsonObject());
    }

    /// <summary>
    /// sendReliable and options are ignored here, while PUN uses them to choose reliability and
    /// receivers.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!inRoom) return false;
        return Request("raise", new JsonObject { ["code"] = eventCode, ["content"] = ToNode(eventContent) });
    }

    static JsonObject RoomMessage(string name, RoomOptions o)
    {
        o = o ?? new RoomOptions();
        return new JsonObject { ["room"] = name, ["maxPlayers"] = o.MaxPlayers, ["isOpen"] = o.IsOpen, ["isVisible"] = o.IsVisible };
    }

    /// <summary>
    /// Only bool, int, long, float, double and byte become JSON numbers or booleans. Anything else,
    /// Hashtable and arrays included, is sent as its ToString text, unlike PUN, which serializes
    /// those types. When FromNode reads a value back, a byte arrives as int and a whole-number
    /// float such as 2f arrives as int. A float such as 1.5f arrives as double.
    /// </summary>
    internal static JsonNode ToNode(object v) => v switch
    {
        null => null,
        bool b => JsonValue.Create(b),
        int i => JsonValue.Create(i),
        long l => JsonValue.Create(l),
        float f => JsonValue.Create(f),
        double d => JsonValue.Create(d),
        byte y => JsonValue.Create((int)y),
        _ => JsonValue.Create(v.ToString()),
    };

    internal static object FromNode(JsonNode n)
    {
        if (n == null) return null;
        JsonValue v = n.AsValue();
        if (v.TryGetValue(out bool b)) return b;
        if (v.TryGetValue(out string s)) return s;
        if (v.TryGetValue(out int i)) return i;
        return v.GetValue<double>();
    }

    internal static JsonObject ToJson(Hashtable props)
    {
        var o = new JsonObject();
        foreach (var kv in props) o[kv.Key.ToString()] = ToNode(kv.Value);
        return o;
    }

    static Hashtable FromJson(JsonNode n)
    {
        var h = new Hashtable();
        if (n != null) foreach (var kv in n.AsObject()) h[kv.Key] = FromNode(kv.Value);
        return h;
    }

    static PhotonPlayer ReadPlayer(JsonNode n)
    {
        int id = (int)n["id"];
        PhotonPlayer p = id == player.ID ? player : new PhotonPlayer { ID = id };
        p.NickName = (string)n["name"] ?? "";
        p.UserId = (string)n["userId"];
        foreach (var kv in FromJson(n["props"])) p.CustomProperties[kv.Key] = kv.Value;
        return p;
    }

    static PhotonPlayer Find(int id) => room?.players.FirstOrDefault(p => p.ID == id);

    static void Handle(JsonObject msg)
    {
        switch ((string)msg["ev"])
        {
            case "welcome":
                connectionState = ConnectionState.Connected;
                connectionStateDetailed = ClientState.ConnectedToMaster;
                // Outside a room the local player's ID is 0 here, whereas PUN uses -1 until a room
                // is joined.
                player.ID = 0;
                player.UserId = (string)msg["userId"];
                Dispatch(p => p.OnConnectedToPhoton());
                if (autoJoinLobby) JoinLobby(); else Dispatch(p => p.OnConnectedToMaster());
                break;
            case "authFailed":
                Close(false);
                Dispatch(p => p.OnCustomAuthenticationFailed((string)msg["message"]));
                Dispatch(p => p.OnConnectionFail(DisconnectCause.InvalidAuthentication));
                Dispatch(p => p.OnDisconnectedFromPhoton());
                break;
            case "joinedLobby":
                insideLobby = true;
                connectionStateDetailed = ClientState.JoinedLobby;
                Dispatch(p => p.OnJoinedLobby());
                break;
            case "joinRandomFailed":
                Dispatch(p => p.OnPhotonRandomJoinFailed(new object[] { (short)32760, (string)msg["message"] }));
                break;
            case "joinFailed":
                // The code is always 32765 here, whatever the reason in the message, while PUN
                // reports the code that matches the reason, such as a closed or missing room.
                Dispatch(p => p.OnPhotonJoinRoomFailed(new object[] { (short)32765, (string)msg["message"] }));
                break;
            case "createFailed":
                Dispatch(p => p.OnPhotonCreateRoomFailed(new object[] { (short)32766, (string)msg["message"] }));
                break;
            case "joined":
                insideLobby = false;
                connectionStateDetailed = ClientState.Joined;
                player.ID = (int)msg["actor"];
                room = new Room { Name = (string)msg["room"], MaxPlayers = (byte)(int)msg["maxPlayers"] };
                foreach (var kv in FromJson(msg["props"])) room.CustomProperties[kv.Key] = kv.Value;
                foreach (JsonNode n in msg["players"].AsArray()) room.players.Add(ReadPlayer(n));
                if ((bool)msg["created"]) Dispatch(p => p.OnCreatedRoom());
                Dispatch(p => p.OnJoinedRoom());
                break;
            case "playerJoined":
                if (room == null) break;
                PhotonPlayer joined = ReadPlayer(msg["player"]);
                room.players.Add(joined);
                Dispatch(p => p.OnPhotonPlayerConnected(joined));
                break;
            case "playerLeft":
                PhotonPlayer left = Find((int)msg["id"]);
                if (left == null) break;
                room.players.Remove(left);
                Dispatch(p => p.OnPhotonPlayerDisconnected(left));
                break;
            case "left":
                room = null;
                connectionStateDetailed = ClientState.ConnectedToMaster;
                Dispatch(p => p.OnLeftRoom());
                if (autoJoinLobby) JoinLobby(); else Dispatch(p => p.OnConnectedToMaster());
                break;
            case "roomProps":
                if (room == null) break;
                Hashtable changed = FromJson(msg["props"]);
                foreach (var kv in changed) room.CustomProperties[kv.Key] = kv.Value;
                Dispatch(p => p.OnPhotonCustomRoomPropertiesChanged(changed));
                break;
            case "playerProps":
                PhotonPlayer target = Find((int)msg["id"]);
                if (target == null) break;
                Hashtable props = FromJson(msg["props"]);
                foreach (var kv in props) target.CustomProperties[kv.Key] = kv.Value;
                Dispatch(p => p.OnPhotonPlayerPropertiesChanged(new object[] { target, props }));
                break;
            case "name":
                PhotonPlayer named = Find((int)msg["id"]);
                if (named != null) named.NickName = (string)msg["name"];
                break;
            case "event":
                byte code = (byte)(int)msg["code"];
                object content = FromNode(msg["content"]);
                int sender = (int)msg["sender"];
                try { OnEventCall?.Invoke(code, content, sender); } catch (Exception e) { Host.Report(e); }
                break;
            case "friends":
                Friends = msg["list"].AsArray().Select(n => new FriendInfo { Name = (string)n["userId"], IsOnline = (bool)n["online"], Room = (string)n["room"] }).ToList();
                Dispatch(p => p.OnUpdatedFriendList());
                break;
        }
    }
}
