/*
 * Keeps one live ObjectManager instance and holds references to the main-menu canvases, sprite
 * sets, swipe panels, coin and trophy texts and notification panels. Awake registers the instance,
 * and Start then reads state that other managers have already set. If the app was opened from a
 * notification, Start shows a sliding banner or a no-coins message and clears the flag. It loads
 * the friend list when Facebook is logged in, then starts the main-screen music under the saved
 * mute settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Facebook.Unity;
/// <summary>
/// // Responsible for Managing the objects expected to Live across scenes
/// </summary>
public class ObjectManager : MonoBehaviour
{
	/// <summary>
	/// Instance for the Object Manager
	/// </summary>
	public static ObjectManager Instance;

	//Swipe menu animation name
	public const string FbBattleTOBattle = "FBbattle-to-battle_swipe";
	public const string BattleToFBBattle = "battle-to-FBbattle_swipe";
	public const string BattleToShop = "battle-to-shop_swipe";
	public const string ShopToBattle = "shop-to-battle_swipe";

	[Header("Canvas Components")]
	public Canvas topUICanvas;
	public Canvas middleUICanvas;
	public Canvas settingMenuCanvas;
	public Canvas mainBGCanvas;
	[Header("SpriteSet")]
	public Sprite[] FBStatusSprite;
	public Sprite[] OnOffSprite;
	public Sprite[] FriendsRequestSprites;
	public Sprite[] FriendsStatusSprites;
	[Header("Swipe menu objects")]
	public GameObject shopMenu;
	public GameObject settingMenu;
	public GameObject settingMenuDeActivate;
	public GameObject SwipeButton;
	public GameObject ShopPanel;
	public GameObject BattlePanel;
	public GameObject FBBattlePanel;
	public GameObject CancelButton;
	public GameObject LoadingBar;
	public GameObject ConnectionStatus;
	[Header("Swipe Menu Anchors")]
	public RectTransform ShopTransform;
	public RectTransform BattleTransform;
	public RectTransform FBBattleTransform;
	public Transform[] tempCheck;
	public Transform[] Tempbuttn;
	public RectTransform ScreenHolder;
	[Header("Score and coins")]
	public Text coinsCount;
	public Text trophiesCount;
	public GameObject coinAnimation;
	[Header("Notificatiob Obj")]
	public RectTransform originPosNoti;
	public RectTransform destinationPosNoti;
	public RectTransform notificationPanel;
	public GameObject InviteAccepted_PopUp;
	public GameObject InviteDeclined_PopUp;
	public GameObject RequestSent_PopUp;
	public GameObject RequestAccepted_PopUp;
	public GameObject RequestDeclined_PopUp;
	public GameObject FriendNotAvailablePopUp;
	public GameObject loadingObj;
	[Header("No Coins ")]
	public RectTransform noCoinsNotificationPanel;
	public RectTransform noCoinsOriginPosNoti;
	public RectTransform noCoinsDestinationPosNoti;

	#region Monobehiavour calls
	private void Awake()
	{
		// The first instance to wake stays registered; any later copy destroys its own GameObject,
		// so Instance always points at the original.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}

		// Multi-touch is turned off for the whole app, not only this scene, so only one touch is
		// reported at a time.
		Input.multiTouchEnabled = false;

	}

	// Use this for initialization
	void Start()
	{

		// The flag is reset at the end of this block, so the banner or message appears once per
		// notification launch.
		if (NotificationManager.openedByNotificationClick)
		{

			// With 100 or more coins the banner slides in; below that the no-coins message is
			// shown instead. For example, 80 coins takes the else branch.
			if (GPGDemo.Instance.coinsValue >= 100)
			{
				ObjectManager.Instance.notificationPanel.gameObject.SetActive(true);
				ObjectManager.Instance.notificationPanel.transform.Find("NotificationTitleShadow").GetComponent<Text>().text = NotificationManager.currentSenderName + NotificationManager.TitleNotification;
				ObjectManager.Instance.notificationPanel.transform.Find("NotificationTitle").GetComponent<Text>().text = NotificationManager.currentSenderName + NotificationManager.TitleNotification;
				// The panel snaps to the origin first so the 1.2 second tween always slides from
				// origin to destination; this banner is not moved back afterwards.
				ObjectManager.Instance.notificationPanel.transform.position = ObjectManager.Instance.originPosNoti.transform.position;
				ObjectManager.Instance.notificationPanel.transform.DOMove(ObjectManager.Instance.destinationPosNoti.transform.position, 1.2f);
			}
			else
			{
				StartCoroutine(HandleNoCoinsNotification(NotificationManager.currentSenderName + NotificationManager.MessageNoCoinsForReceiver));
			}
			AudioManager.Instance.audioSource.clip = AudioManager.Instance.notificationSFX;
			AudioManager.Instance.audioSource.Play();
			NotificationManager.openedByNotificationClick = false;
		}

		if (FB.IsLoggedIn)
		{
			FacebookManager.Instance.getFriendList();
			// The Facebook user name becomes the local player's network ID, so it is only set
			// while logged in.
			NetworkManager.Instance.localPlayerUID = FacebookManager.Instance.userName;

		}

		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.audioSourceMusic.clip = AudioManager.Instance.mainScreenMusic;
			AudioManager.Instance.audioSourceMusic.Play();
			// A stored value of 0 mutes the source after Play has started; a missing key leaves
			// sound on.
			if(PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music") == 0)
			{
				AudioManager.Instance.audioSourceMusic.mute=true;
			}

			if(PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 0)
			{
				AudioManager.Instance.audioSource.mute=true;
				AudioManager.Instance.audioSourceSecondary.mute=true;

			}
		}

	}
	#endregion


	#region	Public Method

	/// <summary>
	/// The panel slides in over 1.2 seconds, stays until 3.5 seconds have passed, slides back over
	/// 1.2 seconds, and is hidden at about 4.7 seconds. The slide-in starts from wherever the panel
	/// currently sits.
	/// </summary>
	public IEnumerator HandleNoCoinsNotification(string message)
	{
		noCoinsNotificationPanel.gameObject.SetActive(true);
		noCoinsNotificationPanel.Find("NoCoinsMessage").GetComponent<Text>().text = message;
		noCoinsNotificationPanel.Find("NoCoinsMessageShadow").GetComponent<Text>().text = message;
		noCoinsNotificationPanel.DOMove(noCoinsDestinationPosNoti.transform.position, 1.2f);
		yield return new WaitForSeconds(3.5f);
		noCoinsNotificationPanel.DOMove(noCoinsOriginPosNoti.transform.position, 1.2f);
		yield return new WaitForSeconds(1.2f);
		noCoinsNotificationPanel.gameObject.SetActive(false);


	}


	#endregion
}
