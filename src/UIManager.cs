/*
 * Handles main-menu button clicks: starting a random battle, the leaderboard, settings, the shop,
 * the Facebook toggle, external pages, and replies to room invitations. It works through other
 * singletons: SwipeManager for screen changes, NetworkManager and PhotonNetwork for rooms,
 * ObjectManager for the UI objects it shows and hides, and NotificationManager and FacebookManager
 * for invitation replies. Accepting an invitation and cancelling mirror each other. One hides the
 * menu canvases and shows the cancel button and a loading bar at 10%, and the other restores the
 * canvases and resets the bar to 0%.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class UIManager : MonoBehaviour
{
    public GameObject settingMenu;
    public GameObject shopMenu;
    public GameObject SettingMenuDeActivatePanel;
    /// <summary>
    /// These are static, so other classes can read them without a UIManager instance. The three
    /// link handlers below open them with Application.OpenURL.
    /// </summary>
    public static string PrivacyURL = "http://battle-game.example/privacy_policy.html";
    public static string TermOfSettingsURL = "http://battle-game.example/game-terms.html";
    public static string HowToPlayURL = "http://www.battle-game.example/how-to-play.html";
    public Button fbStatus;

    public RectTransform contentHolder;
    public GameObject friendHolder;

    public void AddFriend()
    {
        
        // Each call adds another copy of friendHolder as a child of contentHolder.
        Instantiate(friendHolder, contentHolder.transform);
    }
    private void Update()
    {
    }
    public void OnBattleClick()
    {
        // A battle needs at least 100 coins. With 99, the player is swiped to the shop screen
        // instead of joining a random room.
        if(GPGDemo.Instance.coinsValue >= 100)
        {
            NetworkManager.Instance.JoinRandomRoom();
        }
        else
        {
           SwipeManager.Instance.SwipeHandler(SwipeManager.UScreen.ShopScreen);
        }
       
    }
    public void OnTrophyButtonClick()
    {
        // Shows the leaderboard only for an authenticated social user. Otherwise it starts a
        // login.
        if (Social.localUser.authenticated)
            GPGDemo.Instance.OnShowLeaderBoard();
        else
            GPGDemo.Instance.LogIn();
    }
    public void OnSettingButtonClick()
    {
        Debug.Log("called set");
        // Does nothing if the settings menu is already showing.
        if (!settingMenu.activeInHierarchy)
        {

            settingMenu.SetActive(true);
            SettingMenuDeActivatePanel.SetActive(true);

            // From either side screen, the swipe state is set back to the battle screen, with the
            // matching animation name, before settings open.
            if (SwipeManager.Instance.currentScreen == SwipeManager.UScreen.FBBattleScreen)
            {
                SwipeManager.Instance.swipeAnimation.AnimationName = ObjectManager.FbBattleTOBattle;
                SwipeManager.Instance.currentScreen = SwipeManager.UScreen.BattleScreen;
            }
            else if (SwipeManager.Instance.currentScreen == SwipeManager.UScreen.ShopScreen)
            {
                SwipeManager.Instance.swipeAnimation.AnimationName = ObjectManager.ShopToBattle;
                SwipeManager.Instance.currentScreen = SwipeManager.UScreen.BattleScreen;
            }

            // Snaps the screen holder to anchor index 1 and hides it while the settings menu is
            // open.
            ObjectManager.Instance.ScreenHolder.transform.position = SwipeManager.Instance.panelAnchorPos[1].transform.position;
            ObjectManager.Instance.ScreenHolder.gameObject.SetActive(false);

        }
    }
    public void OnShopButtonClick()
    {
        // Skips the swipe when the shop is already the current screen.
        if (SwipeManager.Instance.currentScreen != SwipeManager.UScreen.ShopScreen)
        {
            SwipeManager.Instance.SwipeHandler(SwipeManager.UScreen.ShopScreen);
        }
    }

    public void OnCancelButtonClick()
    {

        // Leaves the Photon room only if one was joined, so cancelling before entering a room
        // still resets the UI.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        // Clears both the host and guest roles so that neither carries over.
        NetworkManager.Instance.IsHostPlayer = false;
        NetworkManager.Instance.IsGuestPlayer = false;
        ObjectManager.Instance.topUICanvas.gameObject.SetActive(true);
        ObjectManager.Instance.middleUICanvas.gameObject.SetActive(true);
        ObjectManager.Instance.SwipeButton.SetActive(true);
        // Child 1 of the background canvas is switched off here and switched on in
        // AcceptButtonClicked.
        ObjectManager.Instance.mainBGCanvas.transform.GetChild(1).gameObject.SetActive(false);
        ObjectManager.Instance.CancelButton.SetActive(false);
        ObjectManager.Instance.LoadingBar.SetActive(false);
        ObjectManager.Instance.ConnectionStatus.SetActive(false);
        ObjectManager.Instance.settingMenuCanvas.gameObject.SetActive(true);
        // Resets the fill and both percentage labels to zero, undoing the 10% set in
        // AcceptButtonClicked.
        ObjectManager.Instance.LoadingBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        ObjectManager.Instance.LoadingBar.transform.GetChild(1).GetComponent<Text>().text = "0%";
        ObjectManager.Instance.LoadingBar.transform.GetChild(2).GetComponent<Text>().text = "0%";
    }

    /// <summary>
    /// If the facebook key exists, it is deleted and the inactive sprite is shown, with logout and
    /// friend removal only when its value is "active". If the key is absent, Facebook is
    /// initialized and the active sprite is shown.
    /// </summary>
    public void OnFacebookStatusClick(Button b)
    {
        // facebook status check code

        if (PlayerPrefs.HasKey("facebook"))
        {
            if (PlayerPrefs.GetString("facebook") == "active")
            {
                FacebookManager.Instance.FBLogOut();
                FBFriendsManager.Instance.RemoveAllFriends();
            }
            b.GetComponent<Image>().sprite = ObjectManager.Instance.FBStatusSprite[0];  // Inactive
            PlayerPrefs.DeleteKey("facebook");

        }
        else
        {
            FacebookManager.Instance.Initialize();
            b.GetComponent<Image>().sprite = ObjectManager.Instance.FBStatusSprite[1];  // Active

        }

    }

    public void OnHowToPlayButtonClick()
    {
        Application.OpenURL(HowToPlayURL);
    }
    public void OnPrivacyButtonClick()
    {
        Application.OpenURL(PrivacyURL);
    }
    public void OnTermOfSettingButtonClick()
    {
        Application.OpenURL(TermOfSettingsURL);
    }

    public void AcceptButtonClicked()
    {
        // Sends an accepted reply to the sender of the pending invitation, carrying the room id
        // from that invitation.
        StartCoroutine(NotificationManager.Instance.SendNotificationToFriend(FacebookManager.Instance.userDatabaseID, NotificationManager.currentSenderId,NotificationManager.TitleAccepted, NotificationManager.roomIdToJoin));
        ObjectManager.Instance.notificationPanel.transform.DOMove(ObjectManager.Instance.originPosNoti.transform.position, 1.2f);
        // The delay matches the 1.2 s tween, so the panel is deactivated only after it has moved
        // back to its origin.
        Invoke("DisAbleNotiPanel", 1.2f);

        // join the room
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
        Debug.Log("Printing room id before::" + NotificationManager.roomIdToJoin);
        // Joins the same NotificationManager.roomIdToJoin that was sent back in the acceptance
        // reply.
        NetworkManager.Instance.JoinThisRoom(NotificationManager.roomIdToJoin);
    }

    void DisAbleNotiPanel()
    {
        ObjectManager.Instance.notificationPanel.gameObject.SetActive(false);
    }

    public void DeclineButtonClicked()
    {
        // The declined reply carries this user's name instead of a room id. The panel then closes
        // the same way as on accept, with no room or loading changes.
        StartCoroutine(NotificationManager.Instance.SendNotificationToFriend(FacebookManager.Instance.userDatabaseID,NotificationManager.currentSenderId, NotificationManager.TitleDeclined, FacebookManager.Instance.userName));
        ObjectManager.Instance.notificationPanel.transform.DOMove(ObjectManager.Instance.originPosNoti.transform.position,1.2f);
        Invoke("DisAbleNotiPanel", 1.2f);
    }
}
