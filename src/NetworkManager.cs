/*
 * Runs two-player Photon matchmaking from one object that persists across scene loads. It connects
 * either plainly or with a Facebook token, reaches the lobby, and joins or creates a two-seat
 * room; once both players are present it loads GamePlayArea. Menu UI under ObjectManager shows
 * progress in fixed steps: 10 or 15% while searching, 50% on creating a room, 90% on joining, then
 * 90–100% during the scene load. Gameplay UI under ObjectManagerGPS handles rematch reloads and
 * the opponent leaving. Coroutines poll PhotonNetwork.insideLobby so that a join asked for before
 * the lobby is reached is issued afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Photon;
using UnityEngine.UI;
using Facebook.Unity;

public class NetworkManager : PunBehaviour
{

    /// <summary>
    /// Set by the first Awake; any later copy destroys itself, so every caller reaches the
    /// surviving object through this field.
    /// </summary>
    public static NetworkManager Instance;
    /// <summary>
    /// Set when this client joins a room it is alone in (PlayerCount 1); cleared when the opponent
    /// leaves before the game starts.
    /// </summary>
    public bool IsHostPlayer = false;
    /// <summary>
    /// Set when this client is the second to join, so it is the one that closes the room.
    /// </summary>
    public bool IsGuestPlayer = false;
    /// <summary>
    /// Set when a Facebook connect is requested while already connected; OnDisconnectedFromPhoton
    /// then calls ConnectToPhoton_Facebook again so the new auth values go out on a fresh
    /// connection.
    /// </summary>
    public bool connectWithFBPending;
    /// <summary>
    /// Becomes PhotonNetwork.playerName before and after joining a room, so the opponent sees it as
    /// this player's NickName.
    /// </summary>
    public string localPlayerUID;
    /// <summary>
    /// Opponent's NickName, taken from GetNext when joining a full room or from the newly connected
    /// player on the host side.
    /// </summary>
    public string remotePlayerUID;

    void Awake()
    {

        if (Instance == null)
        {
            Instance = this;
            // Keeps this object, and so its Photon callbacks, alive when the menu and gameplay
            // scenes replace each other.
            DontDestroyOnLoad(this);
        }

        else
        {
            Destroy(gameObject);
            // Returning here stops the duplicate from starting a second connection.
            return;
        }

        Debug.Log("userName:::" + Instance.localPlayerUID);

        // Connects without auth only when the "facebook" pref is missing or equals "deactive"; any
        // other stored value leaves connecting to ConnectToPhoton_Facebook.
        if (PlayerPrefs.HasKey("facebook"))
        {
            if (PlayerPrefs.GetString("facebook") == "deactive")
            {

                PhotonNetwork.ConnectUsingSettings("1.0");
            }
        }

        else
        {
            PhotonNetwork.ConnectUsingSettings("1.0");
        }
    }

    public void ConnectToPhoton_Facebook()
    {
        // Auth values only take effect on a new connection, so an open one is dropped first and
        // the pending flag makes the disconnect callback re-enter this method.
        if (PhotonNetwork.connected)
        {

            Debug.Log("photonNetwork connected");

            connectWithFBPending = true;
            PhotonNetwork.Disconnect();
        }

        else
        {
            connectWithFBPending = false;
            Debug.Log("Connecting using Facebook Authenticaton Photon");

            // Reads the current Facebook access token directly, so a logged-in Facebook session is
            // a precondition.
            string tokenString = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            string userid = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;

            PhotonNetwork.AuthValues = new AuthenticationValues();
            PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Facebook;
            PhotonNetwork.AuthValues.UserId = userid;
            PhotonNetwork.AuthValues.AddAuthParameter("token", tokenString);
            PhotonNetwork.ConnectUsingSettings("1.0");
            // Connecting is asynchronous, so the name is in place before any room join happens.
            PhotonNetwork.playerName = FacebookManager.Instance.userName;
            localPlayerUID = FacebookManager.Instance.userName;
        }
    }

    public void ConnectToPhoton_Random()
    {
        // When disconnected, the random join is deferred to waitForJoinLobbyRandom; when
        // connected, it is requested at once.
        if (!PhotonNetwork.connected)
        {
            Debug.Log("not connected to photon");

            Debug.Log("Connecting using Photon Only");
            PhotonNetwork.ConnectUsingSettings("1.0");
            StartCoroutine(waitForJoinLobbyRandom());
        }

        else
        {
            PhotonNetwork.JoinRandomRoom();
        }

        ObjectManager.Instance.ConnectionStatus.gameObject.SetActive(true);
        ObjectManager.Instance.topUICanvas.gameObject.SetActive(false);
        ObjectManager.Instance.middleUICanvas.gameObject.SetActive(false);
        ObjectManager.Instance.SwipeButton.SetActive(false);
        // Relies on the child order of mainBGCanvas; child 1 is the searching background.
        ObjectManager.Instance.mainBGCanvas.transform.GetChild(1).gameObject.SetActive(true);
        ObjectManager.Instance.CancelButton.SetActive(true);
        ObjectManager.Instance.LoadingBar.SetActive(true);
        ObjectManager.Instance.settingMenuCanvas.gameObject.SetActive(false);
        // LoadingBar children are addressed by index: 0 is the fill Image, 1 and 2 are the two
        // percentage Texts; every ObjectManager progress update in this class uses that order.
        ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
        ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = "10%";
        ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = "10%";
    }

    /// <summary>
    /// Handles three connection states: inside the lobby it joins at once; connected but outside
    /// the lobby it joins the lobby; disconnected it connects. The last two wait in
    /// waitForJoinLobbyRandom before joining.
    /// </summary>
    public void JoinRandomRoom()
    {



        PhotonNetwork.playerName = localPlayerUID;

        ObjectManager.Instance.ConnectionStatus.gameObject.SetActive(true);
        ObjectManager.Instance.topUICanvas.gameObject.SetActive(false);
        ObjectManager.Instance.middleUICanvas.gameObject.SetActive(false);
        ObjectManager.Instance.SwipeButton.SetActive(false);
        ObjectManager.Instance.mainBGCanvas.transform.GetChild(1).gameObject.SetActive(true);
        ObjectManager.Instance.CancelButton.SetActive(true);
        ObjectManager.Instance.LoadingBar.SetActive(true);
        ObjectManager.Instance.settingMenuCanvas.gameObject.SetActive(false);
        ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
        ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = "10%";
        ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = "10%";

        if (PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            if (PhotonNetwork.connected)
            {

                Debug.Log("Connected but not joined lobby");
                PhotonNetwork.JoinLobby();
            }

            else
            {
                PhotonNetwork.ConnectUsingSettings("1.0");
            }

            StartCoroutine(waitForJoinLobbyRandom());
        }
    }


    /// <summary>
    /// Raises event code 12 to the other client through RaiseEventCheck, then reloads GamePlayArea
    /// locally; RematchRequestAccepted does the same reload without raising the event.
    /// </summary>
    public void Rematch()
    {

        RaiseEventCheck.Instance.RaiseTheEvent("reload scene for rematch", 12);

        Debug.Log("Rematch Method Called");


        ObjectManagerGPS.Instance.OverLayBackGround.SetActive(true);
        ObjectManagerGPS.Instance.connectionStatus.SetActive(false);
        ObjectManagerGPS.Instance.LoadingBar.GetComponentInChildren<Image>().fillAmount = 0;

        StartCoroutine(ReloadCurrentScene());


    }

    public void RematchRequestAccepted()
    {

        Debug.Log("Rematch Method Called");

        Instantiate(ObjectManagerGPS.Instance.requestAccepted);


        ObjectManagerGPS.Instance.OverLayBackGround.SetActive(true);
        ObjectManagerGPS.Instance.connectionStatus.SetActive(false);
        ObjectManagerGPS.Instance.LoadingBar.GetComponentInChildren<Image>().fillAmount = 0;

        StartCoroutine(ReloadCurrentScene());


    }

    /// <summary>
    /// Finds the loading bar parts by child name and mirrors the async load's progress, e.g.
    /// progress 0.45 shows "45%" and a 0.45 fill.
    /// </summary>
    IEnumerator ReloadCurrentScene()
    {
        Image fillImage = ObjectManagerGPS.Instance.LoadingBar.transform.Find("LoadingBarFill").GetComponent<Image>();
        Text shadowText = ObjectManagerGPS.Instance.LoadingBar.transform.Find("PercentageShadow").GetComponent<Text>();
        Text percentText = ObjectManagerGPS.Instance.LoadingBar.transform.Find("Percentage").GetComponent<Text>();

        AsyncOperation operation = SceneManager.LoadSceneAsync("GamePlayArea", LoadSceneMode.Single);

        while (!operation.isDone)
        {
            int progress = (int)(operation.progress * 100);
            shadowText.text = string.Empty + progress + "%";
            percentText.text = string.Empty + progress + "%";
            fillImage.fillAmount = operation.progress;

            yield return null;
        }
    }
    /// <summary>
    /// Polls once per frame until the lobby is reached, then issues the random join and shows the
    /// searching UI.
    /// </summary>
    IEnumerator waitForJoinLobbyRandom()
    {
        while (!PhotonNetwork.insideLobby)
        {
            yield return null;
        }

        Debug.Log("waitForJoinLobby called");
        PhotonNetwork.JoinRandomRoom();

        ObjectManager.Instance.ConnectionStatus.gameObject.SetActive(true);
        ObjectManager.Instance.topUICanvas.gameObject.SetActive(false);
        ObjectManager.Instance.middleUICanvas.gameObject.SetActive(false);
        ObjectManager.Instance.SwipeButton.SetActive(false);
        ObjectManager.Instance.mainBGCanvas.transform.GetChild(1).gameObject.SetActive(true);
        ObjectManager.Instance.CancelButton.SetActive(true);
        ObjectManager.Instance.LoadingBar.SetActive(true);
        ObjectManager.Instance.settingMenuCanvas.gameObject.SetActive(false);
        ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
        ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = "15%";
        ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = "15%";

    }
    /// <summary>
    /// Joins or creates the room named roomId. Outside the lobby it arranges lobby entry, and
    /// waitForJoinLobby calls this method again, which then takes the first branch.
    /// </summary>
    public void JoinThisRoom(string roomId)
    {
        if (PhotonNetwork.insideLobby)
        {
            RoomOptions roomOP = new RoomOptions();
            // MaxPlayers 2 caps the room at two; PlayerTtl 0 removes a leaving player at once
            // instead of keeping an inactive slot; PublishUserId shares user ids with the other
            // player.
            roomOP.MaxPlayers = 2;
            roomOP.PlayerTtl = 0;
            roomOP.PublishUserId = true;
            PhotonNetwork.JoinOrCreateRoom(roomId, roomOP, null);
        }
        else
        {
            if (PhotonNetwork.connected)
            {

                Debug.Log("Connected but not joined lobby");
                PhotonNetwork.JoinLobby();
            }

            else
            {
                PhotonNetwork.ConnectUsingSettings("1.0");
            }

            StartCoroutine(waitForJoinLobby(roomId));
        }
    }

    /// <summary>
    /// Same room options as JoinThisRoom, but it skips the lobby check and joins immediately.
    /// </summary>
    public void JoinThisRoomTest(string roomId)
    {
        Debug.Log("JoinThisRoomTest called");
        RoomOptions roomOP = new RoomOptions();
        roomOP.MaxPlayers = 2;
        roomOP.PlayerTtl = 0;
        roomOP.PublishUserId = true;
        PhotonNetwork.JoinOrCreateRoom(roomId, roomOP, null);

    }
    IEnumerator waitForJoinLobby(string roomId)
    {
        while (!PhotonNetwork.insideLobby)
        {
            yield return null;
        }

        Debug.Log("waitForJoinLobby called");
        JoinThisRoom(roomId);
    }
    public override void OnJoinedLobby()
    {
        Debug.Log("Joined the lobby :UID=" + localPlayerUID);
        Debug.Log(PhotonNetwork.player.UserId);

        Debug.Log(PhotonNetwork.player.ID);
    }

    public override void OnLeftLobby()
    {
        Debug.Log("LeftLobbyCalled>>>>>>>");
    }

    /// <summary>
    /// No open room was found, so it creates one with a server-chosen name (null) and the same
    /// two-seat options; the creator then gets OnJoinedRoom with PlayerCount 1 and becomes host.
    /// </summary>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("Random join failed :UID =" + localPlayerUID);
        ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.5f;
        ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = "50%";
        ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = "50%";
        RoomOptions roomOP = new RoomOptions();
        roomOP.MaxPlayers = 2;
        roomOP.PlayerTtl = 0;
        roomOP.PublishUserId = true;
        PhotonNetwork.CreateRoom(null, roomOP, null);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Room join failed : UId =" + localPlayerUID);

    }


    public override void OnJoinedRoom()
    {
        Debug.Log("Room joined successfully : UID = " + localPlayerUID + "  roomID:");
        // Read by the other player if this one leaves the match.
        ExitGames.Client.Photon.Hashtable playerProps = new ExitGames.Client.Photon.Hashtable();
        playerProps["UniqueId"] = GPGDemo.Instance.Unique_Id;
        // Stored as an int, which matches the (int) cast on the reading side.
        playerProps["Coins"] = GPGDemo.Instance.coinsValue;
        PhotonNetwork.player.SetCustomProperties(playerProps);
        PhotonNetwork.playerName = localPlayerUID;
        ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.9f;
        ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = "90%";
        ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = "90%";
        // A count of 2 means this client arrived second. It takes the opponent's name, starts the
        // scene load and closes the room so nobody else can join.
        if (PhotonNetwork.room.PlayerCount == 2)
        {

            // In a two-player room the next player after the local one is the opponent.
            remotePlayerUID = PhotonNetwork.player.GetNext().NickName;

            Debug.Log("OnJoinedRoom:Another player also joined room" + remotePlayerUID);

            IsGuestPlayer = true;

            StartCoroutine(LoadGamePlay("GamePlayArea"));
            ObjectManager.Instance.CancelButton.SetActive(false);

            PhotonNetwork.room.IsOpen = false;

        }
        else if (PhotonNetwork.room.PlayerCount == 1)
        {
            Debug.Log("OnJoinedRoom :Else part ");
            IsHostPlayer = true;
        }
    }

    /// <summary>
    /// Fires only on the client already in the room. Both clients therefore load GamePlayArea on
    /// their own: the host here, the guest in OnJoinedRoom.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {

        Debug.Log("OnPhotonPlayerConnected::Another player joined : UID = " + newPlayer.NickName);
        remotePlayerUID = newPlayer.NickName;
        StartCoroutine(LoadGamePlay("GamePlayArea"));
        ObjectManager.Instance.CancelButton.SetActive(false);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("OnFailedToConnectToPhoton : Disconnected due to :" + cause);
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        Debug.Log("OnConnectionFail :Disconnected due to: " + cause);

    }

    /// <summary>
    /// Runs three independent checks: notify Check_Network outside MainScreen, resume a pending
    /// Facebook connect, and record a mid-game disconnect.
    /// </summary>
    public override void OnDisconnectedFromPhoton()
    {
        Debug.Log("Discoonected from Photon::::");


        if (Check_Network.Instance != null)
        {
            if (SceneManager.GetActiveScene().name != "MainScreen")
            {
                Check_Network.Instance.PhotonDisconnectedCallback();
            }
        }

        if (connectWithFBPending)
        {
            ConnectToPhoton_Facebook();
        }

        // A disconnect during a running game stores coins plus 100 and a Disconnected flag, e.g.
        // coinsValue 500 saves 600.
        if (SceneManager.GetActiveScene().name == "GamePlayArea" && TurnManager.Instance != null && TurnManager.Instance.gameIsRunning == true)
        {
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue + 100);
            PlayerPrefs.SetInt("Disconnected", 1);
        }
    }


    /// <summary>
    /// If GameEnded is false in GamePlayArea, GameStarted picks win or return to menu. If GameEnded
    /// is true, a rematch-unavailable notice is shown. Without GameEnded, GameStarted decides, and
    /// menu is the default. GameEnded false without GameStarted, or GameEnded outside GamePlayArea,
    /// does nothing.
    /// </summary>
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {

        Debug.Log("Player got disconnected :::" + otherPlayer.NickName);



        if(otherPlayer.CustomProperties.ContainsKey("UniqueId"))
        Debug.Log("1"+otherPlayer.CustomProperties["UniqueId"].ToString());

        if (PhotonNetwork.room.CustomProperties.ContainsKey(TurnManager.GameEnded))
        {

            if (SceneManager.GetActiveScene().name == "GamePlayArea")
            {
                // Room properties are unboxed with (bool), so they must have been stored as bools.
                if ((bool)PhotonNetwork.room.CustomProperties[TurnManager.GameEnded] == false)
                {
                    if (PhotonNetwork.room.CustomProperties.ContainsKey(TurnManager.GameStarted))
                    {
                        if ((bool)PhotonNetwork.room.CustomProperties[TurnManager.GameStarted] == true)
                        {

                            StartCoroutine(OtherPlayerDisonnectedAfterGameStart(otherPlayer));

                        }

                        else
                        {
                            StartCoroutine(OthePlayerDisconnectedBeforeGamestart());
                        }
                    }
                }
                else
                {
                    ObjectManagerGPS.Instance.RematchButton.SetActive(false);
                    // The notice is snapped to its start position and then tweened with DOTween to
                    // the destination over 1.2 seconds.
                    ObjectManagerGPS.Instance.RematchStatusNoti.transform.position = ObjectManagerGPS.Instance.RematchStatusOriginalPos.transform.position;
                    ObjectManagerGPS.Instance.RematchStatusNoti.SetActive(true);
                    ObjectManagerGPS.Instance.RematchStatusNoti.transform.DOMove(ObjectManagerGPS.Instance.RematchStatusDestinationPos.transform.position, 1.2f);

                    AudioManager.Instance.audioSource.clip = AudioManager.Instance.notificationSFX;
                    AudioManager.Instance.audioSource.Play();
                }
            }

        }

        else if (PhotonNetwork.room.CustomProperties.ContainsKey(TurnManager.GameStarted))
        {
            if ((bool)PhotonNetwork.room.CustomProperties[TurnManager.GameStarted] == true)
            {
                StartCoroutine(OtherPlayerDisonnectedAfterGameStart(otherPlayer));

            }

            else
            {
                StartCoroutine(OthePlayerDisconnectedBeforeGamestart());
            }
        }


        else
        {
            StartCoroutine(OthePlayerDisconnectedBeforeGamestart());
        }

    }

    /// <summary>
    /// Maps the load onto the last 10% of the bar: operation.progress 0.45 gives 0.45/0.9 = 0.5, so
    /// the fill is 0.95 and the text is (int)(5)+90 = "95%".
    /// </summary>
    IEnumerator LoadGamePlay(string levelName)
    {

        AsyncOperation operation = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single);

        while (!operation.isDone)
        {
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0.9f + (progress / 10);
            ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = ((int)(progress * 10) + 90) + "%";

            ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = ((int)(progress * 10) + 90) + "%";
            yield return null;
        }
    }




    /// <summary>
    /// Waits 2 seconds, hides the board, awards this player 100 coins and one trophy both locally
    /// and through NotificationManager, charges the leaver 100, then plays the win sequence.
    /// </summary>
    IEnumerator OtherPlayerDisonnectedAfterGameStart(PhotonPlayer otherPlayer)
    {
        yield return new WaitForSeconds(2f);

        ObjectManagerGPS.Instance.boardBackGround.SetActive(false);
        ObjectManagerGPS.Instance.choiceCardHolder.SetActive(false);
        ObjectManagerGPS.Instance.cardHolder.gameObject.SetActive(false);

        // E.g. 300 coins becomes 400, saved to PlayerPrefs and sent under this player's Unique_Id.
        GPGDemo.Instance.coinsValue = GPGDemo.Instance.coinsValue + 100;

        PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);

        StartCoroutine( NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));
        GPGDemo.Instance.trophyValue = GPGDemo.Instance.trophyValue + 1;
        // The trophy count is kept in PlayerPrefs as a string, not an int.
        PlayerPrefs.SetString("Trophy", GPGDemo.Instance.trophyValue.ToString());
        GPGDemo.Instance.OnAddScoreToLeaderBorad(GPGDemo.Instance.trophyValue, "YOUR_LEADERBOARD_ID");



        // Uses the Coins value the leaver published in its OnJoinedRoom, so 250 is sent as 150
        // under its UniqueId; Coins is read whenever UniqueId exists because both are set
        // together.
        if(otherPlayer.CustomProperties.ContainsKey("UniqueId"))
        {     Debug.Log("2");
            string  uniqueId= otherPlayer.CustomProperties["UniqueId"].ToString();
           int coins=(int)otherPlayer.CustomProperties["Coins"];

            StartCoroutine(NotificationManager.Instance.UpdateCoins(uniqueId,coins-100));
        }

        TurnManager.Instance.turnDurationText.gameObject.SetActive(false);

        GameObject Anim = Instantiate(ObjectManagerGPS.Instance.winAnimation);
        AudioManager.Instance.audioSource.clip = AudioManager.Instance.victory;
        AudioManager.Instance.audioSource.Play();
        // The animation plays for 4 seconds, freezes for 3, then hides, so the ad and menu button
        // appear about 9 seconds after the disconnect.
        yield return new WaitForSeconds(4);
        Anim.GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 0;
        yield return new WaitForSeconds(3);
        Anim.SetActive(false);

        UnityAdsManager.Instance.ShowAd();
        ObjectManagerGPS.Instance.GoBackTOMenuButton.SetActive(true);

    }

    /// <summary>
    /// Leaves the room, clears both role flags and loads MainScreen. Only the percentage texts
    /// track progress; the fill stays at the 0 set here.
    /// </summary>
    IEnumerator OthePlayerDisconnectedBeforeGamestart()
    {
        // The host may still be loading the gameplay scene that it goes back from.
        while (ObjectManagerGPS.Instance == null)
        {
            yield return null;
        }
        // The opponent may leave while this client is still in the room; LeaveRoom is only issued
        // while in a room.
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();
        IsHostPlayer = false;
        IsGuestPlayer = false;
        ObjectManagerGPS.Instance.OverLayBackGround.SetActive(true);
        ObjectManagerGPS.Instance.connectionStatus.SetActive(false);
        ObjectManagerGPS.Instance.LoadingBar.GetComponentInChildren<Image>().fillAmount = 0;

        Image fillImage = ObjectManagerGPS.Instance.LoadingBar.transform.Find("LoadingBarFill").GetComponent<Image>();
        Text shadowText = ObjectManagerGPS.Instance.LoadingBar.transform.Find("PercentageShadow").GetComponent<Text>();
        Text percentText = ObjectManagerGPS.Instance.LoadingBar.transform.Find("Percentage").GetComponent<Text>();

        AsyncOperation operation = SceneManager.LoadSceneAsync("MainScreen", LoadSceneMode.Single);

        while (!operation.isDone)
        {
            int progress = (int)(operation.progress * 100);
            shadowText.text = string.Empty + progress + "%";
            percentText.text = string.Empty + progress + "%";

            yield return null;
        }
    }

    public void OnApplicationQuit()
    {
        if (PhotonNetwork.connected)
            PhotonNetwork.Disconnect();
    }
}
