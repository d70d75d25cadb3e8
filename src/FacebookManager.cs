/*
 * Signs the player in to Facebook, loads their profile, picture and friends, and handles join-room
 * app requests. On enable, a remembered active sign-in restarts the chain Initialize,
 * InitCallback, FacebookLogin, LoginAuthCallback, FetchFBProfile and FetchProfileCallback. That
 * chain ends in OnFacebookLoggedIn, which connects to Photon, reads the deep link and fetches the
 * picture. The picture callback marks the sign-in as active in PlayerPrefs and, on MainScreen,
 * requests the friend list that FBFriendsManager turns into rows. A deep link that carries a
 * request id leads to reading that request, joining the room it names once the player is in the
 * lobby, and deleting the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FacebookManager : MonoBehaviour
{

    /// <summary>
    /// Awake keeps the first copy across scene loads and destroys any later one.
    /// </summary>
    public static FacebookManager Instance;
    
    /// <summary>
    /// True while a room read from an app request is waiting to be joined; JoinRoomByFacebook
    /// clears it just before joining.
    /// </summary>
    public bool joinByFacbook=false;

    public string roomID;

    public Sprite userPic;
    public string userName;
    public string userDatabaseID;

    public const string Initializefacebook = "Initializefacebook";
    public const string FBAlreadyInitialized = "FBAlreadyInitialized";
    public const string facebook = "facebook";
    public const string active = "active";
    public const string deactive = "deactive";
    /// <summary>
    /// Becomes true once a Facebook id has been read, or at once when no remembered active sign-in
    /// exists, so it marks that the sign-in step is over rather than that it succeeded.
    /// </summary>
    public bool FaceboolIDGot=false;
  
    bool isPaused;
    string fb_status;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
			Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        // A later copy is destroyed in Awake and starts no sign-in of its own.
        if (Instance != this)
            return;

        // Sign-in is resumed only when the facebook key reads active, which
        // FetchProfilePicCallback writes after a full sign-in, and it is skipped when
        // Initializefacebook equals FBAlreadyInitialized. Every other case sets FaceboolIDGot
        // without contacting Facebook.
        if (PlayerPrefs.HasKey(facebook))
        {
            if (PlayerPrefs.GetString(facebook) == active)
            {
                if (PlayerPrefs.HasKey(Initializefacebook))
                {
                    if (PlayerPrefs.GetString(Initializefacebook) == FBAlreadyInitialized)
                    {
                        Debug.Log("Already Intialized Facebook");
                    }
                    else
                    {
                        Initialize();
                    }
                }
                else
                {
                    Initialize();
                }
            }
            else
            {
                FaceboolIDGot = true;
            }
        }
        else
        {
            FaceboolIDGot = true;
        }
    }


    /// <summary>
    /// Starts the SDK only if it is not yet running. In that case InitCallback continues the chain;
    /// otherwise the login step follows at once.
    /// </summary>
    public void Initialize()
    {
        {
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, null);
            }
            else
            {
                FacebookLogin();
            }
        }
    }

    void InitCallback()
    {
        {
            if (FB.IsInitialized)
            {
                Debug.Log("facebook sdk Initialized Logging In ");

                FacebookLogin();
            }
            else
            {
                // A failed init ends the chain here with only a log, and FaceboolIDGot is left as
                // it was.
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }
    }

    private void FacebookLogin()
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("Logged in fetching profile");
            FetchFBProfile();
        }
        else
        {
            Debug.Log("not logged in requesting to login");

            // user_friends is the permission that lets getFriendList read /me/friends later.
            var permissions = new List<string>() { "public_profile", "email","user_friends"};

            FB.LogInWithReadPermissions(permissions, (ILoginResult result) => LoginAuthCallback(result));
        }
    }
	void LoginAuthCallback(ILoginResult result)
	{
        // The key is reset before the outcome is known, and only FetchProfilePicCallback sets it
        // back to active. So a chain that stops anywhere before the picture arrives leaves sign-in
        // off for the next OnEnable.
        PlayerPrefs.SetString(facebook, deactive);

        if (FB.IsLoggedIn)
        {
            FetchFBProfile();
        }
        else
        {
            Debug.Log("User cancelled login");
            Debug.Log("Result error in Login::::" + result.Error);
			PlayerPrefs.SetString(facebook, deactive);
        }
    }

    void FetchFBProfile()
    {
        FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());

    }
    void FetchProfileCallback(IGraphResult result)
    {
        
        // On a Graph error the session is dropped and login is asked for again. That comes back
        // through LoginAuthCallback and FetchFBProfile, so this repeats until a profile is read or
        // login fails.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Login result Error : " + result.Error);
            FBLogOut();


            var permissions = new List<string>() { "public_profile", "email", "user_friends" };

            FB.LogInWithReadPermissions(permissions, (ILoginResult resultRes) => LoginAuthCallback(resultRes));
        }
        else {
            Debug.Log("Login result  : " + result.RawResult);

            var info = result.ResultDictionary;

            // The id is not among the requested fields, but Graph returns it for /me. It becomes
            // userDatabaseID, which FBFriendsManager sends as the sender id in friend
            // notifications.
            userName = info["first_name"].ToString()+" "+info["last_name"].ToString();
            Debug.Log("User iD :::" + info["id"].ToString());
            userDatabaseID = info["id"].ToString();
            FaceboolIDGot = true;
            if (SceneManager.GetActiveScene().name == "MainScreen")
            {
                StartCoroutine(NotificationManager.Instance.CheckUser(GPGDemo.Instance.Unique_Id));
            }

            Debug.Log("Current user  : " + userName);

            OnFacebookLoggedIn();
        }
    }

    public void OnFacebookLoggedIn()
    {
        NetworkManager.Instance.ConnectToPhoton_Facebook();
        // Read after the reconnect has begun, so the room it names is joined on the Facebook connection.
        FB.GetAppLink(DeepLinkCallback);

        FetchFBProfilePic();

    }

    public void FetchFBProfilePic()
    {
        FB.API("/me/picture?width=100&height=100", HttpMethod.GET, FetchProfilePicCallback, new Dictionary<string, string>());
    }

    void FetchProfilePicCallback(IGraphResult result)
    {
        // A failed picture read leaves the facebook key as LoginAuthCallback set it, so the
        // sign-in is not marked active.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Login result Error : " + result.Error);
        }
        else
        {
            Debug.Log("profile pic  result : \n" + result.RawResult);

            // The 100 by 100 rect, pivoted at the centre, matches the size requested in the URL.
            userPic = Sprite.Create(result.Texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            userPic.name = userName;

            if(NetworkManager.Instance!=null)
            {
                // The local player label that GameplayManager shows is the display name, not the
                // Facebook id.
                NetworkManager.Instance.localPlayerUID = userName;
            }

            // This is the only place in these files that marks the sign-in as active for the next
            // launch.
            PlayerPrefs.SetString(facebook, active);

            if (SceneManager.GetActiveScene().name == "MainScreen")
            {
                getFriendList();
            }
        }

        
    }


    public void FBLogOut()
    {
        Debug.Log("Facebook logging out");
        FB.LogOut();
    }


    private void OnApplicationPause(bool pauseStatus)
    {
        // isPaused lets each branch run only on a real change between paused and playing. On
        // pause, the Initializefacebook value is held in fb_status and the key is removed. On
        // resume, the value is written back, "Pause" is set to Play, and the profile is checked
        // again.
        if (pauseStatus && !isPaused)
        {
            isPaused = true;
            PlayerPrefs.DeleteKey("Pause");
            fb_status = PlayerPrefs.GetString(Initializefacebook);
            Debug.Log("Paused fb_status : " + fb_status);

            PlayerPrefs.DeleteKey(Initializefacebook);
        }
        else if (!pauseStatus && isPaused)
        {
            isPaused = false;
            PlayerPrefs.SetString("Pause", "Play");
            Debug.Log("Play fb_status : " + fb_status);

            PlayerPrefs.SetString(Initializefacebook, fb_status);

            CheckFBProfile();
        }
    }

    private void CheckFBProfile()
    {
        if(PlayerPrefs.GetString(facebook)==active)
            FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, CheckProfileCallback, new Dictionary<string, string>());
    }


    void CheckProfileCallback(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            if (PlayerPrefs.HasKey(facebook))
            {
                string fb = PlayerPrefs.GetString(facebook);

                // A Graph error for a sign-in still marked active ends the session; the facebook
                // key itself stays active.
                if (fb == active)
                {
                    Debug.Log("Reset FB Profile");
                    FBLogOut();
                }
            }
        }
        else
        {
            Debug.Log("Result not null");
        }
    }

    public void getFriendList()
    {
        if(ObjectManager.Instance!=null)
        {
            ObjectManager.Instance.loadingObj.SetActive(true);
        }

        Debug.Log("getfriendList called");

        // Graph returns only friends who also use the app, as id and name pairs.
        FB.API("/me/friends?fields=id,name", HttpMethod.GET, FetchFriendListCallback, new Dictionary<string, string>());

    }

    void FetchFriendListCallback(IGraphResult result)
    {
        Debug.Log("friends result : \n" + result.RawResult);

        // With a Graph error the dictionary or its "data" entry can be missing; then no friend is
        // listed and the loading overlay is still hidden.
        var info = result.ResultDictionary;

        List<object> friendsList = info != null && info.ContainsKey("data") ? info["data"] as List<object> : null;

        // The old rows are cleared first, so each call rebuilds the whole list.
        FBFriendsManager.Instance.RemoveAllFriends();

        for (var i = 0; friendsList != null && i < friendsList.Count; i++)
        {
            IDictionary<string, object> friend = friendsList[i] as IDictionary<string, object>;

                Debug.Log("id[" + i + "] : " + friend["id"].ToString()+ "\nname[" + i + "] : " + friend["name"].ToString());
                FBFriendsManager.Instance.GenerateFriendList(friend["name"].ToString(), friend["id"].ToString());
        }

        // Polling starts only after the rows exist, because status updates find rows by their
        // position in friendsID.
        FBFriendsManager.Instance.AddFBFriendToPhoton();


        if (ObjectManager.Instance != null)
        {
            ObjectManager.Instance.loadingObj.SetActive(false);
        }
    }


    public void SendAppRequest()
    {
        // Dialog title
        string title = "Join Room ";

        List<object> suggestedFriends = new List<object>();
        suggestedFriends.Add("app_users");

        // app_users limits the picker to people who use the app. The sender's own user id goes in
        // as the request data, which RequestCallBack on the receiving side reads back as the room
        // to join.
        FB.AppRequest(title, null, suggestedFriends, null, 0, AccessToken.CurrentAccessToken.UserId, "Join This room", AppRequestCallBack);

    }

    public void AppRequestCallBack(IAppRequestResult result)
    {
        if(result.Cancelled==true || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("App Request Error :"+result.Error);
        }
        else if(!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("App Request Successful :" + result.RawResult);
            // The request carries the sender's user id as the room to meet in.
            NetworkManager.Instance.JoinThisRoom(AccessToken.CurrentAccessToken.UserId);
        }
    }

    //deeplink
    private void DeepLinkCallback(IAppLinkResult result)
    {
        if (!string.IsNullOrEmpty(result.Url))
        {
            Debug.Log("Deep Link : " + result.Url);

            // The offset of 12 is the length of "request_ids=", so tempRequestId points at the
            // first ID character, for example 1 in "?request_ids=123%2C456". Without the parameter
            // the search starts at 0.
            int indexReqest = new Uri(result.Url).Query.IndexOf("request_ids=");
            int tempRequestId = indexReqest == -1 ? 0 : indexReqest + 12;
            // The id ends at the first '%' (such as the encoded comma between several ids), or
            // else at '&', or else at the end of the query. In the example '%' is at 16, so
            // requestId is "123" and only the first id is used.
            int tempLastIndexId = new Uri(result.Url).Query.IndexOf("%", tempRequestId);
            if (tempLastIndexId == -1)
                tempLastIndexId = new Uri(result.Url).Query.IndexOf("&", tempRequestId);
            if (tempLastIndexId == -1)
                tempLastIndexId = new Uri(result.Url).Query.Length;
            
            if (indexReqest != -1) {
                string requestId = new Uri(result.Url).Query.Substring(tempRequestId, tempLastIndexId - tempRequestId);

                Debug.Log("ID : " + requestId + "_" + AccessToken.CurrentAccessToken.UserId);

                string currentId=requestId+"_"+AccessToken.CurrentAccessToken.UserId;

                // The text after the first underscore is compared with the user's own id. Both
                // branches only log, and the Graph read below runs either way.
                int indexId=currentId.IndexOf("_");

                Debug.Log("currentId : "+indexId);

                string gettingRequestId = currentId.Substring(indexId+1);

                Debug.Log("requestId : "+gettingRequestId);

                if(gettingRequestId==AccessToken.CurrentAccessToken.UserId)
                {
                    Debug.Log("Same User");
                }
                else
                {
                    Debug.Log("Different User");
                }

                // An app request is addressed by its request id, an underscore and the recipient's
                // user id.
                FB.API("/" + requestId + "_" + AccessToken.CurrentAccessToken.UserId, HttpMethod.GET, RequestCallBack);
            }


        }
		else {
			Debug.Log ("Result Null : \n"+result.Error);
		}
    }

    private void RequestCallBack(IGraphResult result)
    {
        // An error is only logged; the response is still read whenever a raw result came back.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Result error : \n" + result.Error);
        }

        if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("applink result : \n" + result.RawResult);

            var resultDictionary = result.ResultDictionary;

            if(resultDictionary.ContainsKey("message"))
            {
                Debug.Log("Data : " + resultDictionary["message"]);
            }
            // data carries the id that SendAppRequest attached on the sender's side, and it
            // becomes the room to join. An empty value starts no join.
            if (resultDictionary.ContainsKey("data"))
            {
				if(!string.IsNullOrEmpty(resultDictionary["data"].ToString()))
				{
					joinByFacbook = true;

					roomID = resultDictionary["data"].ToString();
					StartCoroutine(JoinRoomByFacebook());
				}

                Debug.Log("data: " + resultDictionary["data"]);
            }

            if (resultDictionary.ContainsKey("from"))
            {
                var fromDictionary =resultDictionary["from"] as IDictionary<string, object>;
                if (fromDictionary.ContainsKey("name"))
                {
                    Debug.Log("from name : " + fromDictionary["name"]);
                }
                if (fromDictionary.ContainsKey("id"))
                {
                    Debug.Log("from id : " + fromDictionary["id"]);
                }
            }
            // Once it has been read, the request is deleted on Graph by its id.
            if (resultDictionary.ContainsKey("id"))
            {
                Debug.Log("Contains Id : " + resultDictionary["id"]);
              DeleteRequest(resultDictionary["id"].ToString());
            }

        }
    }

    // The room named by an app request is joined once the player is in the lobby on the menu.
    IEnumerator JoinRoomByFacebook()
    {
        // Checked each frame, since the deep link can arrive before the Photon reconnect reaches
        // the lobby or while another scene is loaded.
        while (!PhotonNetwork.insideLobby || SceneManager.GetActiveScene().name != "MainScreen")
        {
            yield return null;
        }
        joinByFacbook = false;
        NetworkManager.Instance.JoinThisRoom(roomID);
    }

    public void DeleteRequest(string id)
    {
        Debug.Log("Deleted Request : " + id);
        FB.API("/" + id, HttpMethod.DELETE, DeleteCallBack);
    }
    //Delete request call back
    public void DeleteCallBack(IGraphResult result)
    {
        // Success is judged only by a non-empty raw result.
        if(!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Delete Success : " + result.RawResult);
        }
        else
        {
            Debug.Log("Delete Error : " + result.Error);
        }
    }
}
