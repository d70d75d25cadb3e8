/*
 * Builds and updates the on-screen list of Facebook friends. GenerateFriendList creates one row at
 * a time from a template and appends the friend's Facebook id and the row to friendsID and
 * friendList at the same position. The profile picture for each row arrives later through a Graph
 * call. Once the list is built, AddFBFriendToPhoton starts a once-a-second poll that asks Photon
 * about those ids and sets each row's status sprite. Sending a join request marks the row with
 * text and hands the sending to NotificationManager.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FBFriendsManager : MonoBehaviour {

    public Sprite defaultImage;

    public GameObject friendsObj;
    public RectTransform contentObj;
    
    /// <summary>
    /// friendsID and friendList are kept parallel: position n in one belongs to the same friend as
    /// position n in the other, and both status methods rely on this to find a row from an id.
    /// </summary>
    public List<string> friendsID;
    public List<Sprite> friendsPic;
    public List<GameObject> friendList;
    public List<FriendInfo> friendInfoList;

    int i;

    /// <summary>
    /// Set by every Awake with no check, so the most recently awakened copy is the one reached
    /// through it.
    /// </summary>
    public static FBFriendsManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        i = 0;
        friendsID = new List<string>();
        friendList = new List<GameObject>();
        friendInfoList = new List<FriendInfo>();
    }
    /// <summary>
    /// Calls UpdateFriendsStatus once a second, starting one second after this call.
    /// </summary>
    public void AddFBFriendToPhoton()
    {
        InvokeRepeating("UpdateFriendsStatus",1,1);
    }
    public void UpdateFriendsStatus()
    {
        // The query is sent only while in the lobby, but on every tick the rows are refreshed from
        // whatever PhotonNetwork.Friends holds, as long as MainScreen is the active scene.
        if(PhotonNetwork.insideLobby)
        {
            PhotonNetwork.FindFriends(friendsID.ToArray());

        }
        if (PhotonNetwork.Friends!=null)
        {
            if (SceneManager.GetActiveScene().name == "MainScreen")
            {
                // Sprite index 0 means offline, 1 means online inside a room and 2 means online
                // outside a room.
                foreach (FriendInfo friend in PhotonNetwork.Friends)
                {
                    if (friend.IsOnline)
                    {
                        if (friend.IsInRoom)
                        {
                            HandleFriendStatus(friend.Name, 1);
                        }
                        else
                        {
                            HandleFriendStatus(friend.Name, 2);
                        }
                    }
                    else
                    {
                        HandleFriendStatus(friend.Name, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// name is matched against friendsID, so it must be one of the Facebook ids passed to
    /// FindFriends, which Photon returns as the friend's name; its position there picks the row.
    /// </summary>
    public void HandleFriendStatus(string name,int spriteIndex)
    {
        if (friendList.Count != 0)
        {
            int index = friendsID.IndexOf(name);
            friendList[index].GetComponent<FriendsDetail>().statusImg.sprite = ObjectManager.Instance.FriendsStatusSprites[spriteIndex];
        }

    }

    /// <summary>
    /// Switches a row between the request button and a status text. When IsTextStatus is true, the
    /// button is hidden and the status is written to both the text and its shadow; when it is
    /// false, the reverse happens.
    /// </summary>
    public void HandleRequestStatus(string name, string status, bool IsTextStatus)
    {
        if (friendList.Count != 0)
        {
            int index = friendsID.IndexOf(name);
            FriendsDetail friend = friendList[index].GetComponent<FriendsDetail>();
            if(IsTextStatus)
            {
                friend.requestImg.gameObject.SetActive(false);
                friend.requestStatus.text = "" + status;
                friend.requestStatusShadow.text = "" + status;
                friend.requestStatus.gameObject.SetActive(true);
                friend.requestStatusShadow.gameObject.SetActive(true);
            }
            else
            {
                friend.requestStatus.gameObject.SetActive(false);
                friend.requestStatusShadow.gameObject.SetActive(false);
                friend.requestImg.gameObject.SetActive(true);
            }
                

        }
          
    }

    public void GenerateFriendList(string name,string id)
    {
        Debug.Log("Friends Id : " + id);

        Debug.Log("Friend name:" + name);

        // Each row is a copy of the friendsObj template placed under the scroll content, and its
        // parts are looked up by child name.
        GameObject friendClone = Instantiate(friendsObj, contentObj.transform);

        friendClone.transform.Find("Name").GetComponent<Text>().text = name;
        friendClone.transform.Find("NameShadow").GetComponent<Text>().text = name;

        FriendsDetail friendDetail= friendClone.GetComponent<FriendsDetail>();

        friendDetail.userId =id;

        friendDetail.name = name;

        friendDetail.statusImg= friendClone.transform.Find("Status").GetComponent<Image>();
        friendDetail.requestImg= friendClone.transform.Find("Battle").GetComponent<Image>();
        
        
        friendDetail.requestStatusShadow = friendClone.transform.Find("RequestStatusShadow").GetComponent<Text>();
        friendDetail.requestStatus=friendClone.transform.Find("RequestStatus").GetComponent<Text>();

        // Each row adds 130 to the scroll content height, and RemoveAllFriends takes it back.
        contentObj.sizeDelta = new Vector2(contentObj.sizeDelta.x, contentObj.sizeDelta.y + 130);

        // Appending the id and the row together keeps the two lists aligned.
        friendsID.Add(id);
        friendList.Add(friendClone);

        {
            // The picture arrives later, so friendsPic fills in the order the replies come back,
            // which need not be row order.
            FB.API(id + "/picture?width=100&height=100", HttpMethod.GET,
             (IGraphResult result) => {

                 friendClone.transform.Find("ProfilePic").GetComponent<Image>().color = Color.white;
                 // Makes a 100 by 100 sprite, matching the size asked for in the URL, with its
                 // pivot at the centre.
                 Sprite friendPic = Sprite.Create(result.Texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                 friendClone.transform.Find("ProfilePic").GetComponent<Image>().sprite = friendPic;
                 friendPic.name = name;

                 Debug.Log("pic name : "+friendPic.name);

                 friendDetail.userPic = friendPic;
                 friendsPic.Add(friendPic);
                 
             }, null);
        }

        friendClone.SetActive(true);
        friendDetail.requestStatus.gameObject.SetActive(false);
        friendDetail.requestStatusShadow.gameObject.SetActive(false);
    }

    public void RemoveAllFriends()
    {
        Debug.Log("removeAllFriends Called");
        // Takes back 130 per row before the lists are emptied, for example 650 for five rows.
        contentObj.sizeDelta = new Vector2(contentObj.sizeDelta.x, contentObj.sizeDelta.y - 130 * friendList.Count);
        for (int i = 0; i < friendList.Count; i++)
        {
            Destroy(friendList[i]);
        }

        friendList.Clear();
        friendsID.Clear();
        friendsPic.Clear();
    }

    public void SendNotificationToFrind(Button b)
    {
        // The row is found from the pressed button by searching up its parents for FriendsDetail.
        FriendsDetail data =b.GetComponentInParent<FriendsDetail>();

        // The row's userId serves as the lookup key, because friendsID stores the same ids.
        HandleRequestStatus(data.userId, "Sending...",true);

        // The sender is the player's own Facebook id from FacebookManager, and the friend's name
        // is passed along with it.
        StartCoroutine(NotificationManager.Instance.SendNotificationToFriend(FacebookManager.Instance.userDatabaseID, data.userId, NotificationManager.TitletoJoin, data.name));
    }

    public void ContentObjSizeYTest()
    {
        // Builds a sample text and logs each piece of it split at '_'.
        string notificationText = "Join this room _" + NotificationManager.testOneSignalId;
        
        string[] tokens = notificationText.Split('_');

        for(int i=0;i<tokens.Length;i++)
        {
            Debug.Log(tokens[i]);
        }
    }
}
