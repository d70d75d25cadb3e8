/*
 * Registers the player, stores the coin count and passes friend invitations by posting JSON to a
 * server, and reacts to push notifications that come back. CheckUser and UpdateCoins only post and
 * log the reply. SendNotificationToFriend also attaches a fresh room id to an invitation and tells
 * FBFriendsManager whether the server took it. When a notification is opened, its title picks the
 * action: an invitation stores the sender and room in static fields and reloads the menu scene, an
 * acceptance joins the room named in the message, and a refusal only updates that friend's status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PushNotifications;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Talks to the game's server: registers the player, keeps the coins there, and passes invitations
/// between friends as push notifications.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance;

    public static string TitletoJoin = "Join Request";
    public static string TitleAccepted = "Request Accepted";
    public static string TitleDeclined = "Request Declined";
    public static string TitleNotification = " wants to battle with you!";
    public static string MessageNoCoinsForReceiver = " invited you, but a battle needs 100 coins.";
    public static string testOneSignalId;

    /// <summary>
    /// Set only when a join request is opened, just before the menu scene is loaded.
    /// </summary>
    public static bool openedByNotificationClick;
    public static string currentSenderName;
    public static string currentSenderId;
    public static string roomIdToJoin;

    public string serverUrl = "http://127.0.0.1:7070/";

    void Awake()
    {
        // A second copy destroys itself and returns before reaching PushService, so only the first
        // instance registers the notification callback.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        testOneSignalId = PushService.DeviceId;
        PushService.Init(serverUrl, OnNotificationOpened);
    }

    WWW PostJson(string path, object data)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        // The body comes from JsonUtility, so only the fields it serializes on data are sent.
        return new WWW(serverUrl + path, Encoding.UTF8.GetBytes(JsonUtility.ToJson(data)), headers);
    }

    public IEnumerator CheckUser(string uniqueId)
    {
        AuthorizationDetail detail = new AuthorizationDetail();
        detail.UniqueId = uniqueId;
        detail.FacebookId = FacebookManager.Instance.userDatabaseID;
        detail.PlayerId = testOneSignalId;
        detail.Name = FacebookManager.Instance.userName;
        detail.DeviceType = "Android";

        WWW www = PostJson("api/checkuser", detail);
        yield return www;
        // On a failed request the error is logged instead of the body, and nothing is retried.
        Debug.Log("CheckUser response : " + (www.error ?? www.text));
    }

    public IEnumerator UpdateCoins(string uniqueId, int coins)
    {
        CoinsUpdateData data = new CoinsUpdateData();
        data.UniqueId = uniqueId;
        data.Coins = coins;

        WWW www = PostJson("api/updatecoins", data);
        yield return www;
        Debug.Log("UpdateCoins response : " + (www.error ?? www.text));
    }

    public IEnumerator SendNotificationToFriend(string fromId, string toId, string title, string message)
    {
        NotificationDetail detail = new NotificationDetail();
        detail.FromId = fromId;
        detail.ToId = toId;
        detail.Title = title;
        detail.Message = message;
        // An invitation names a new room; the friend who accepts sends it back to meet there.
        if (title == TitletoJoin)
        {
            // Format "N" gives 32 hex digits with no hyphens.
            detail.RoomId = Guid.NewGuid().ToString("N");
        }

        WWW www = PostJson("api/notification", detail);
        yield return www;
        Debug.Log("SendNotification response : " + (www.error ?? www.text));

        if (title == TitletoJoin)
        {
            // A transport error skips parsing. A reply counts as sent only when Status is
            // "Success"; anything else shows the friend as "Not Available".
            ServerResponse response = www.error == null ? ServerResponse.CreateFromJSON(www.text) : null;
            bool sent = response != null && response.Status == "Success";
            FBFriendsManager.Instance.HandleRequestStatus(toId, sent ? "Sent" : "Not Available", true);
        }
    }

    void OnNotificationOpened(Notification notification)
    {
        Debug.Log("Notification opened : " + notification.Title + " : " + notification.Message);
        // FromId is read before the title is checked, so it is taken for every notification
        // opened.
        string fromId = notification.Data["FromId"];

        if (notification.Title == TitletoJoin)
        {
            openedByNotificationClick = true;
            currentSenderName = notification.Data["SenderName"];
            currentSenderId = fromId;
            roomIdToJoin = notification.Data["RoomId"];
            SceneManager.LoadScene("MainScreen");
        }
        else if (notification.Title == TitleAccepted)
        {
            FBFriendsManager.Instance.HandleRequestStatus(fromId, "Accepted", true);
            // For an acceptance, the message text is used as the name of the room to join.
            NetworkManager.Instance.JoinThisRoom(notification.Message);
        }
        else if (notification.Title == TitleDeclined)
        {
            FBFriendsManager.Instance.HandleRequestStatus(fromId, "Declined", true);
        }
    }
}
