/*
 * Drives the game end to end through its Facebook features and checks the results in the game's
 * singletons, the relay state and an HTTP backend reached through World.Http. Most tests begin
 * with SignedIn, which opens the main screen, turns Facebook on from the settings menu, waits for
 * sign-in, two friend pictures and the lobby, and then closes the menu. The small helpers work
 * against the backend: User looks up a stored user by Facebook id, Note builds a notification
 * body, and Register posts a user record. RowStatus reads the request text on a friend's row. Peer
 * objects play the friend on the relay.
 */
using System.Linq;
using System.Text.Json.Nodes;
using EngineStandIn;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FacebookTests
{
    static World SignedIn(string user, string prefsDir = null)
    {
        var w = new World(fbUser: user, prefsDir: prefsDir).ToMainScreen();
        w.Click("SettingButton");
        w.Click("FBStatusButton");
        // All three conditions are awaited together, so every user passed in must give exactly two
        // friend pictures or this wait is never met.
        w.Until(() => PlayerPrefs.GetString("facebook") == "active" && FBFriendsManager.Instance.friendsPic.Count == 2 && PhotonNetwork.insideLobby);
        // The settings menu is shut again before returning, so each test starts with it closed.
        w.Click("SettingMenuDeActivate");
        return w;
    }

    /// <summary>
    /// FirstOrDefault returns null when no stored user has that Facebook id.
    /// </summary>
    static JsonNode User(string facebookId) => World.Http("api/users").AsArray().FirstOrDefault(u => (string)u["FacebookId"] == facebookId);
    /// <summary>
    /// RoomId is set only for invitations. When room is left out it is written as a JSON null, not
    /// dropped.
    /// </summary>
    static string Note(string from, string to, string title, string message, string room = null) =>
        new JsonObject { ["FromId"] = from, ["ToId"] = to, ["Title"] = title, ["Message"] = message, ["RoomId"] = room }.ToJsonString();
    /// <summary>
    /// The device string goes into both UniqueId and PlayerId. Later push/poll requests use the
    /// same string to read that player's messages.
    /// </summary>
    static void Register(string device, string facebookId, string name) =>
        World.Http("api/checkuser", new JsonObject { ["UniqueId"] = device, ["FacebookId"] = facebookId, ["PlayerId"] = device, ["Name"] = name }.ToJsonString());
    /// <summary>
    /// IndexOf finds the friend's position in friendsID and the same index is read from friendList,
    /// so both lists must stay in the same order. An unknown id gives -1 and the indexer throws.
    /// </summary>
    static string RowStatus(World w, string id) => FBFriendsManager.Instance.friendList[FBFriendsManager.Instance.friendsID.IndexOf(id)].GetComponent<FriendsDetail>().requestStatus.text;

    [Fact]
    public void Facebook_on_signs_in_lists_friends_and_reconnects_off_signs_out_and_a_failing_check_on_resume_signs_out()
    {
        using var w = SignedIn("1001");
        Assert.Equal("Alice Archer", FacebookManager.Instance.userName);
        Assert.Equal("1001", FacebookManager.Instance.userDatabaseID);
        Assert.Equal(100, FacebookManager.Instance.userPic.rect.width);
        Assert.Equal("1001", PhotonNetwork.player.UserId);
        Assert.Equal(CustomAuthenticationType.Facebook, PhotonNetwork.AuthValues.AuthType);
        Assert.Equal("Alice Archer", NetworkManager.Instance.localPlayerUID);
        Assert.Equal(new[] { "Bob Baker", "Carol Cooper" }, FBFriendsManager.Instance.friendList.Select(f => f.transform.Find("Name").GetComponent<Text>().text));
        Assert.All(FBFriendsManager.Instance.friendList, f => Assert.NotNull(f.transform.Find("ProfilePic").GetComponent<Image>().sprite));
        Assert.Equal("facebook_on", w.Find("FBStatusButton").GetComponent<Image>().sprite.name);

        // A pause and resume while the graph endpoint answers leaves the user signed in. This is
        // the passing case of the check made on resume.
        w.P.Pause(true);
        w.P.Pause(false);
        w.Wait(0.2f);
        Assert.True(FB.IsLoggedIn);
        // Port 1 on the loopback refuses the connection, so the next resume check fails and must
        // sign the user out.
        FB.GraphUrl = "http://127.0.0.1:1/graph/";
        w.P.Pause(true);
        w.P.Pause(false);
        w.Until(() => !FB.IsLoggedIn);
        w.Click("SettingButton");
        // Opening settings after the sign-out shows the loading object. Once it hides, the friend
        // list must already be empty.
        w.Until(() => !ObjectManager.Instance.loadingObj.activeSelf);
        Assert.Empty(FBFriendsManager.Instance.friendList);

        // The graph URL points back at the test server, so only the button press is being checked
        // here.
        FB.GraphUrl = "http://127.0.0.1:" + World.HttpPort + "/graph/";
        w.Click("FBStatusButton");
        Assert.False(PlayerPrefs.HasKey("facebook"));
        w.Wait(0.1f);
        Assert.Empty(FBFriendsManager.Instance.friendList);
        Assert.Empty(w.Find("FriendsContent").GetComponentsInChildren<FriendsDetail>());
        Assert.Equal("facebook_off", w.Find("FBStatusButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void Friend_status_follows_the_relay_every_second()
    {
        using var w = SignedIn("1001");
        // The null-conditional yields null while Bob's status image has no sprite, so the waits
        // keep polling instead of throwing.
        string Bob() => FBFriendsManager.Instance.friendList[FBFriendsManager.Instance.friendsID.IndexOf("1002")].GetComponent<FriendsDetail>().statusImg.sprite?.name;
        w.Until(() => Bob() == "offline");
        // A peer with Bob's name and id 1002 makes him show online. Creating a hidden room moves
        // him to in_room, and disposing the peer takes him back to offline.
        using var peer = new Peer("Bob Baker", "1002");
        w.Until(() => Bob() == "online");
        peer.Send("create", new JsonObject { ["room"] = null, ["maxPlayers"] = 2, ["isOpen"] = true, ["isVisible"] = false });
        w.Until(() => Bob() == "in_room");
        peer.Dispose();
        w.Until(() => Bob() == "offline");
    }

    [Fact]
    public void An_invitation_is_sent_and_the_answer_shows_on_the_row_or_joins_the_room()
    {
        // Bob's device is registered first, so the backend has a device to queue the invitation
        // push for.
        Register("bob-device", "1002", "Bob Baker");
        using var peer = new Peer("Bob Baker");
        using var w = SignedIn("1001");
        w.Click("FriendsContent/FriendRow(Clone)/Battle");
        w.Until(() => RowStatus(w, "1002") == "Sent");
        // Single requires exactly one queued push for bob-device. Its RoomId is reused below as
        // the accepted reply.
        JsonNode invite = World.Http("push/poll?device=bob-device").AsArray().Single();
        Assert.Equal(NotificationManager.TitletoJoin, (string)invite["Title"]);
        Assert.Equal("Alice Archer", (string)invite["Data"]["SenderName"]);
        string room = (string)invite["Data"]["RoomId"];

        // A decline carries the decliner's name as its message. An accept carries the room id,
        // which the game then joins.
        World.Http("api/notification", Note("1002", "1001", NotificationManager.TitleDeclined, "Bob Baker"));
        w.Until(() => RowStatus(w, "1002") == "Declined");
        World.Http("api/notification", Note("1002", "1001", NotificationManager.TitleAccepted, room));
        w.Until(() => PhotonNetwork.inRoom);
        Assert.Equal(room, PhotonNetwork.room.Name);
        Assert.Equal("Accepted", RowStatus(w, "1002"));
        // The peer joins the same room as the second player, and after that the game scene loads.
        peer.Send("joinOrCreate", new JsonObject { ["room"] = room, ["maxPlayers"] = 2, ["isOpen"] = true, ["isVisible"] = true });
        w.Until(() => Host.ActiveScene == "GamePlayArea");

    }

    [Fact]
    public void An_invitation_received_is_shown_and_accepted_or_declined_and_needs_100_coins()
    {
        // Alice's device is registered so the replies from Bob's game can be polled at
        // alice-device.
        Register("alice-device", "1001", "Alice Archer");
        using (var w = SignedIn("1002"))
        {
            World.Http("api/notification", Note("1001", "1002", NotificationManager.TitletoJoin, "Bob Baker", "room-a"));
            w.Until(() => ObjectManager.Instance != null && ObjectManager.Instance.notificationPanel.gameObject.activeSelf);
            // The title is the sender's name followed by TitleNotification. The name shown is the
            // stored user for 1001, not the message text, which here says Bob Baker.
            Assert.Equal("Alice Archer" + NotificationManager.TitleNotification, w.Text("NotificationPanel/NotificationTitle"));
            w.Click("NotificationPanel/DeclineButton");
            w.Until(() => !ObjectManager.Instance.notificationPanel.gameObject.activeSelf);
            Assert.Equal(NotificationManager.TitleDeclined, (string)World.Http("push/poll?device=alice-device").AsArray().Single()["Title"]);

            World.Http("api/notification", Note("1001", "1002", NotificationManager.TitletoJoin, "Bob Baker", "room-b"));
            w.Until(() => ObjectManager.Instance != null && ObjectManager.Instance.notificationPanel.gameObject.activeSelf);
            w.Click("NotificationPanel/AcceptButton");
            w.Until(() => PhotonNetwork.inRoom);
            Assert.Equal("room-b", PhotonNetwork.room.Name);
            // The short wait gives the accepted reply time to reach the backend before it is
            // polled.
            w.Wait(0.2f);
            JsonNode accepted = World.Http("push/poll?device=alice-device").AsArray().Single();
            Assert.Equal(NotificationManager.TitleAccepted, (string)accepted["Title"]);
            Assert.Equal("room-b", (string)accepted["Message"]);
        }
        using (var w = SignedIn("1002"))
        {
            // 50 coins is under the 100 an invitation needs, so the no-coins panel opens and the
            // invitation panel stays hidden.
            GPGDemo.Instance.coinsValue = 50;
            World.Http("api/notification", Note("1001", "1002", NotificationManager.TitletoJoin, "Bob Baker", "room-c"));
            w.Until(() => ObjectManager.Instance != null && ObjectManager.Instance.noCoinsNotificationPanel.gameObject.activeSelf);
            Assert.Equal("Alice Archer" + NotificationManager.MessageNoCoinsForReceiver, w.Text("NoCoinsPanel/NoCoinsMessage"));
            Assert.False(ObjectManager.Instance.notificationPanel.gameObject.activeSelf);
        }
    }

    [Fact]
    public void Signing_in_registers_the_player_on_the_game_server_and_the_saved_session_signs_in_once_at_launch()
    {
        // A fresh preferences directory holds only this test's saved session. It is removed at the
        // end.
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N"));
        string device;
        using (var w = SignedIn("1003", prefs))
        {
            // The wait gives the game time to register the player on the backend before User reads
            // it.
            w.Wait(0.2f);
            JsonNode user = User("1003");
            Assert.Equal(w.S.device, (string)user["UniqueId"]);
            Assert.Equal("Carol Cooper", (string)user["Name"]);
            Assert.Equal(w.S.device, (string)user["PlayerId"]);
            device = w.S.device;
        }
        // The same device and preferences directory are reused and the status button is not
        // pressed, so any sign-in here comes from the saved session at launch.
        using var again = new World(fbUser: "1003", device: device, prefsDir: prefs).ToMainScreen();
        again.Until(() => FBFriendsManager.Instance.friendsPic.Count == 2 && PhotonNetwork.insideLobby);
        again.Wait(0.5f);
        // Host.Exceptions stays empty through the extra half second after the launch sign-in.
        Assert.Empty(Host.Exceptions);
        System.IO.Directory.Delete(prefs, true);
    }

    [Fact]
    public void An_app_request_brings_the_friend_opening_its_link_into_the_senders_room()
    {
        using (var w = SignedIn("1001"))
        {
            // InviteButton makes the game open a room named after the user id, 1001.
            w.Click("InviteButton");
            w.Until(() => PhotonNetwork.inRoom);
            Assert.Equal("1001", PhotonNetwork.room.Name);
        }
        // A token for 1001 is used to post an app request naming 1001 in its data. The reply gives
        // the request id that goes into Bob's link.
        string token = (string)World.Http("graph/login?user=1001", "")["access_token"];
        string request = (string)World.Http("graph/me/apprequests?access_token=" + token, "data=1001&message=Join")["request"];
        // The peer, acting as Alice, holds room 1001 so Bob has a room to join.
        using var peer = new Peer("Alice Archer", "1001");
        peer.Send("joinOrCreate", new JsonObject { ["room"] = "1001", ["maxPlayers"] = 2, ["isOpen"] = true, ["isVisible"] = true });
        // Bob's game starts from an app link carrying request_ids. Turning Facebook on makes it
        // read the request and go into room 1001.
        using var bob = new World(fbUser: "1002", applink: "https://game.example/?request_ids=" + request).ToMainScreen();
        bob.Click("SettingButton");
        bob.Click("FBStatusButton");
        bob.Until(() => Host.ActiveScene == "GamePlayArea", 40);
        Assert.Equal("1001", PhotonNetwork.room.Name);
        Assert.Equal("1001", FacebookManager.Instance.roomID);
        string bobToken = (string)World.Http("graph/login?user=1002", "")["access_token"];
        // Reading the request by request id and user id now returns an Unsupported error, so it
        // can no longer be read for Bob.
        Assert.Contains("Unsupported", World.Http("graph/" + request + "_1002?access_token=" + bobToken).ToJsonString());
    }
}
