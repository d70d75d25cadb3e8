using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ExitGames.Client.Photon;

/// <summary>
/// Responsible for managing objects expected to be live across scenes
/// </summary>
public class ObjectManagerGPS : MonoBehaviour
{
	/// <summary>
	/// Instance for the Object Manager class
	/// </summary>
	public static ObjectManagerGPS Instance;

	#region Spine Animations
	public const string card_rotation = "Card_rotation";
	public const string card_release = "card_release";
	public const string card_selected = "card_selected";
	public const string card_selected_idle = "card_selected_idle";
	public const string Animation = "animation";
	#endregion
	[Header("ChoiceSpawnPositions")]
	public Transform[] row0_C;
	public Transform[] row1_C;
	public Transform[] row2_C;

	public Transform[][] choiceCell;


	[Header("Card and boaard Objects")]
	public GameObject[] cards;
	public GameObject choiceCardHolder;
	public GameObject Board;
	public GameObject localPlayerText;
	public GameObject remotePlayerText;
	public GameObject boardBackGround;
	public Transform cardHolder;
	public Transform emotiConSpawnPos;
	[Header("Board Positions")]
	public Transform[] row0_B;
	public Transform[] row1_B;
	public Transform[] row2_B;
	public Transform[] row3_B;

	public Transform[][] boardCell;
	[Header("Specialcards CardsIndex")]
	public int bombIndex;
	public int boxIndex;
	public int holeIndex;
	public int thunderIndex;

	[Header("TurnPopUp")]
	public GameObject beforeStart;
	public GameObject OverLayBackGround;
	public GameObject turnPopUp;

	[Header("ResultAnimation")]
	public GameObject winAnimation;
	public GameObject loseAnimation;
	public GameObject drawAnimation;

	[Header("Emoticons")]
	public GameObject happyEmoji;
	public GameObject angryEmoji;
	public GameObject congratsEmoji;
	public Button[] emoticonButtons;
	public float emotiConCoolDown;
	int emotiConCoolDowns;

	[Header("WinAnimationCards")]
	public GameObject[] Player_WinCards;
	public GameObject[] Opponent_WinCards;


	public List<Transform> bombAnimHolder;
	public List<Transform> bombAnimCard;
	public List<int> TurnCountForBomb;


	[Header("GoBackToMainMenu")]
	public GameObject connectionStatus;
	public GameObject LoadingBar;
	public GameObject GoBackTOMenuButton;
	public GameObject RematchButton;
	public GameObject RematchStatusNoti;
	public GameObject RematchStatusOriginalPos;
	public GameObject RematchStatusDestinationPos;

	[Header("Draw and Rematch Gamemenu")]
	public GameObject DrawConfirmPanel;
	public GameObject DrawRequestPanel;
	public RectTransform DrawPanelOriginPos;
	public RectTransform DrawPanelDestPos;
	public GameObject DrawButton;
	public GameObject requestSent;
	public GameObject requestAccepted;
	public GameObject requestDeclined;
	public GameObject RematchPanel;



	#region Monobehiavour calls
	// Use this for initialization
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}

		Input.multiTouchEnabled = false;

		// Jagged arrays are built from the inspector rows here, so choiceCell[r][c] and
		// boardCell[r][c] index row first; the rows may differ in length.
		choiceCell = new Transform[][] { row0_C, row1_C, row2_C };
		boardCell = new Transform[][] { row0_B, row1_B, row2_B, row3_B };
		// The three bomb lists are parallel: entry i in each belongs to the same bomb and they
		// must be added to and removed from together.
		bombAnimHolder = new List<Transform>();
		bombAnimCard = new List<Transform>();
		TurnCountForBomb = new List<int>();

	}
	void Start()
	{

	}
	#endregion
	/// <summary>
	/// For Player to rotate cards when Players turn to Rotate Start
	/// </summary>
	public void tempRotate()
	{
		// Enables selection and resumes the card animations (timeScale 1) on every card in the
		// choice holder at once.
		foreach (var coll in choiceCardHolder.transform.GetComponentsInChildren<BoxCollider2D>())
		{
			coll.enabled = true;
		}
		foreach (var s in choiceCardHolder.transform.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>())
		{
			s.timeScale = 1;
		}
		Debug.Log("temprotate Called");
	}

	/// <summary>
	/// FOr Letting Players to select cards when turn starts.
	/// </summary>
	/// <param name="state">If true-Any card can be selected</param>
	public void CardColliders(bool state)
	{
		foreach (var coll in choiceCardHolder.transform.GetComponentsInChildren<BoxCollider2D>())
		{
			coll.enabled = state;
		}
	}

	/// <summary>
	/// When the local palyer takes his turn this function handles the bomb events to be send to the opposite player.
	/// </summary>
	public void BombHandlerLocal()
	{
		Debug.Log("BombHandlerLocal called");
		if (bombAnimHolder.Count != 0)
		{
			Debug.Log("BombHandlerLocal called");
			int currentTurn = TurnManager.Instance.Turn;
			List<int> indexToBeRemoved = new List<int>();
			for (int i = 0; i < TurnCountForBomb.Count; i++)
			{
				// A bomb is removed once the turn number is more than 2 past its placement turn;
				// for a bomb placed on turn 5 that is turn 8 onward.
				if (currentTurn > TurnCountForBomb[i] + 2)
				{
					indexToBeRemoved.Add(i);
					Debug.Log("BombHandlerLocal called");

				}
			}

			if (indexToBeRemoved.Count > 0)
			{
				Debug.Log("BombHandlerLocal called");
				// Each index is sent to the other player (event code 6) before it is removed
				// locally, so both sides remove the same entry. Indices are taken from the highest
				// down, so a removal does not shift the entries still to be removed.
				indexToBeRemoved.Reverse();
				foreach (int index in indexToBeRemoved)
				{
					string data = string.Empty + index;
					RaiseEventCheck.Instance.RaiseTheEvent(data, 6);
					BombHandlerInternal(index);
				}
			}
		}

	}

	/// <summary>
	/// HAndling the bomb event for the Remote player.
	/// </summary>
	/// <param name="content">Content received from raise event.</param>
	public void BombHandlerRemote(string content)
	{
		Debug.Log("BombHandlerLocal called");
		// The content is expected to be a decimal integer; anything else makes int.Parse throw.
		BombHandlerInternal(int.Parse(content));
	}

	/// <summary>
	///Handling Bomb events internally
	/// </summary>
	/// <param name="i">reference to index to Bomb holder list</param>
	public void BombHandlerInternal(int i)
	{
		Debug.Log("BombHandlerLocal called");
		// The card object is taken before the list entries are removed, because RemoveAt(i) shifts
		// every later entry down.
		GameObject destroyCard = bombAnimCard[i].gameObject;
		bombAnimCard.RemoveAt(i);
		TurnCountForBomb.RemoveAt(i);

		// The cell is reset to unbombed and unoccupied before its entry is dropped, so it can take
		// a card again.
		bombAnimHolder[i].GetComponent<CellProperties>().isBombAffected = false;

		Debug.Log("talverix test bom:::"+bombAnimHolder[i].GetComponent<CellProperties>().isBombAffected+"::"+bombAnimHolder[i].name);
		bombAnimHolder[i].GetComponent<CellProperties>().isOccupied = false;
		Debug.Log("talverix test bom:::"+bombAnimHolder[i].GetComponent<CellProperties>().isOccupied+"::"+bombAnimHolder[i].name);
		bombAnimHolder.RemoveAt(i);
		Destroy(destroyCard);
	}

	/// <summary>
	/// This function handles the local players triggered Emoticons
	/// </summary>
	/// <param name="b">Event sender's unity button component</param>
	public void EmotiConHandlerLocal(Button b)
	{
		// The button's GameObject name is the key sent over the network (event code 5), so these
		// names must match the cases in EmotiConHandlerRemote.
		switch(b.gameObject.name)
		{
			case "Emo_Happy":
			RaiseEventCheck.Instance.RaiseTheEvent(b.gameObject.name,5);
			var emojiObj=Instantiate(happyEmoji,emotiConSpawnPos.position,Quaternion.identity);
			AudioManager.Instance.audioSourceSecondary.clip=AudioManager.Instance.HappyEmoticonSFX;
			AudioManager.Instance.audioSourceSecondary.Play();
			// The emoji lives exactly as long as the cooldown, so it disappears at the same moment
			// the buttons unlock again.
			Destroy(emojiObj,emotiConCoolDown);
			StartCoroutine(DisableEmoticon());
			break;


			case "Emo_Angry":
			RaiseEventCheck.Instance.RaiseTheEvent(b.gameObject.name,5);
			emojiObj=Instantiate(angryEmoji,emotiConSpawnPos.position,Quaternion.identity);
			AudioManager.Instance.audioSourceSecondary.clip=AudioManager.Instance.AngryEmotiConSFX;
			AudioManager.Instance.audioSourceSecondary.Play();
			Destroy(emojiObj,emotiConCoolDown);
			StartCoroutine(DisableEmoticon());
			break;


			case "Emo_Congrats":
			RaiseEventCheck.Instance.RaiseTheEvent(b.gameObject.name,5);
			emojiObj=Instantiate(congratsEmoji,emotiConSpawnPos.position,Quaternion.identity);
			AudioManager.Instance.audioSourceSecondary.clip=AudioManager.Instance.CongratsEmoticonSFX;
			AudioManager.Instance.audioSourceSecondary.Play();
			Destroy(emojiObj,emotiConCoolDown);
			StartCoroutine(DisableEmoticon());
			break;

			default:
			Debug.Log("NoEmojiWithThatNaame");
			break;
		}
	}

	/// <summary>
	/// This function handles for the remote players emoticon events
	/// </summary>
	/// <param name="emojiName">Emote name</param>
	public void EmotiConHandlerRemote(string emojiName)
	{
		// Shows the emoji without raising an event again, so a received emoji is not echoed back
		// to the sender.
		switch(emojiName)
		{
			case "Emo_Happy":
			var emojiObj=Instantiate(happyEmoji,emotiConSpawnPos.position,Quaternion.identity);
			AudioManager.Instance.audioSourceSecondary.clip=AudioManager.Instance.HappyEmoticonSFX;
			AudioManager.Instance.audioSourceSecondary.Play();
			Destroy(emojiObj,emotiConCoolDown);
			StartCoroutine(DisableEmoticon());
			break;


			case "Emo_Angry":
			emojiObj=Instantiate(angryEmoji,emotiConSpawnPos.position,Quaternion.identity);
			AudioManager.Instance.audioSourceSecondary.clip=AudioManager.Instance.AngryEmotiConSFX;
			AudioManager.Instance.audioSourceSecondary.Play();
			Destroy(emojiObj,emotiConCoolDown);
			StartCoroutine(DisableEmoticon());
			break;


			case "Emo_Congrats":
			emojiObj=Instantiate(congratsEmoji,emotiConSpawnPos.position,Quaternion.identity);
			AudioManager.Instance.audioSourceSecondary.clip=AudioManager.Instance.CongratsEmoticonSFX;
			AudioManager.Instance.audioSourceSecondary.Play();
			Destroy(emojiObj,emotiConCoolDown);
			StartCoroutine(DisableEmoticon());
			break;

			default:
			Debug.Log("NoEmojiWithThatNaame");
			break;
		}
	}

	/// <summary>
	/// Raised when clicked on draw button
	/// </summary>
	public void DrawButtonClicked()
	{
		DrawConfirmPanel.SetActive(true);
		DrawConfirmPanel.transform.DOMove(DrawPanelDestPos.transform.position, 1.2f);
		AudioManager.Instance.audioSource.clip = AudioManager.Instance.notificationSFX;
		AudioManager.Instance.audioSource.Play();
		DrawButton.SetActive(false);
	}

	/// <summary>
	/// Raised when confirmed draw request
	/// </summary>
	public void DrawRequestConfirmed()
	{
		DrawConfirmPanel.transform.DOMove(DrawPanelOriginPos.transform.position, 0.3f);
		// Event code 9 asks the other player for a draw; they answer with 10 (accept) or 11
		// (decline).
		RaiseEventCheck.Instance.RaiseTheEvent("Draw Requested", 9);


		var sentobj = Instantiate(requestSent);
		Destroy(sentobj, 2f);

		// Deactivation waits 0.3s, the same length as the slide-out tween, so the panel is hidden
		// only after it has moved off screen.
		StartCoroutine(GameObjectStateHandle(DrawConfirmPanel, false));
	}

	/// <summary>
	/// Raised when not confirmed draw request
	/// </summary>
	public void DrawRequestNotConfirmed()
	{
		DrawConfirmPanel.transform.DOMove(DrawPanelOriginPos.transform.position, 0.3f);
		StartCoroutine(GameObjectStateHandle(DrawConfirmPanel, false));
		DrawButton.SetActive(true);
	}


	/// <summary>
	/// Raised when the player was invited for the game draw
	/// </summary>
	public void OtherPlayerRequestedDraw()
	{
		DrawButton.SetActive(false);
		DrawRequestPanel.SetActive(true);
		DrawRequestPanel.transform.DOMove(DrawPanelDestPos.transform.position, 1.2f);
		AudioManager.Instance.audioSource.clip = AudioManager.Instance.notificationSFX;
		AudioManager.Instance.audioSource.Play();
	}

	/// <summary>
	/// Raised when pressed with yes for draw request
	/// </summary>
	public void DrawRequestAcceptedButton()
	{
		RaiseEventCheck.Instance.RaiseTheEvent("request accepted", 10);

		// The game is marked ended and the turn timer is hidden through room properties, so the
		// room state is shared with the other player.
		TurnManager.Instance.SetGameEndedKey(true);
		ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();
		TurnManager.Instance.showTurnDuration = false;
		roomProps[TurnManager.ShowTurnDuration] = false;
		PhotonNetwork.room.SetCustomProperties(roomProps);

		// The accepting side starts its own draw animation; the requesting side starts it in
		// DrawRequestAccepted, so each client plays it once.
		StartCoroutine(ResultManager.Instance.GameDrawAnimations());

		DrawRequestPanel.transform.DOMove(DrawPanelOriginPos.transform.position, 0.3f);
		StartCoroutine(GameObjectStateHandle(DrawRequestPanel, false));
	}

	/// <summary>
	/// Raised when clicked with no for draw request
	/// </summary>
	public void DrawRequestDeclinedButton()
	{
		RaiseEventCheck.Instance.RaiseTheEvent("request declined", 11);

		DrawRequestPanel.transform.DOMove(DrawPanelOriginPos.transform.position, 0.3f);
		StartCoroutine(GameObjectStateHandle(DrawRequestPanel, false));
		DrawButton.SetActive(true);
	}


	/// <summary>
	/// Raised when the Draw request was accepted.
	/// </summary>
	public void DrawRequestAccepted()
	{
		var acceptedObj = Instantiate(requestAccepted);
		Destroy(acceptedObj, 2f);

		TurnManager.Instance.SetGameEndedKey(true);
		ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable();
		TurnManager.Instance.showTurnDuration = false;
		roomProps[TurnManager.ShowTurnDuration] = false;
		PhotonNetwork.room.SetCustomProperties(roomProps);

		StartCoroutine(ResultManager.Instance.GameDrawAnimations());
	}

	/// <summary>
	///  Raised when the Draw request was declined.
	/// </summary>
	public void DrawRequestDeclined()
	{

		var declinedObj = Instantiate(requestDeclined);
		Destroy(declinedObj, 2f);

		DrawButton.SetActive(true);
	}


	/// <summary>
	/// Raised when Rematch button pressed.
	/// </summary>
	public void SendRematchNotification()
	{
		// Event code 8 sends the rematch invite; the button is hidden so the invite cannot be sent
		// twice.
		RaiseEventCheck.Instance.RaiseTheEvent("Rematch invitation", 8);
		var sentobj = Instantiate(requestSent);
		Destroy(sentobj, 2f);
		RematchButton.SetActive(false);
	}

	/// <summary>
	/// Raised when the Rematch notification is received.
	/// </summary>
	public void RematchNotificationReceived()
	{
		RematchButton.SetActive(false);
		RematchPanel.SetActive(true);
		// The rematch panel reuses the draw panel anchors for its slide in and out.
		RematchPanel.transform.DOMove(DrawPanelDestPos.transform.position, 1.2f);
		AudioManager.Instance.audioSource.clip = AudioManager.Instance.notificationSFX;
		AudioManager.Instance.audioSource.Play();
	}

	/// <summary>
	/// Raised when the Rematch request was accepted.
	/// </summary>
	public void OnRematchRequestAccepted()
	{
		NetworkManager.Instance.Rematch();
	}

	/// <summary>
	/// Raised when the Rematch request was declined.
	/// </summary>
	public void OnRematchRequestDeclined()
	{
		RematchPanel.transform.DOMove(DrawPanelOriginPos.transform.position, 0.3f);
		StartCoroutine(GameObjectStateHandle(RematchPanel, false));
	}


	/// <summary>
	/// Plays the Game music after a certain time delay.
	/// </summary>
	/// <returns>TimeDeLay Result</returns>
	public IEnumerator HandleGamePlaySound()
	{
		yield return new WaitForSeconds(2);
		// Runs 2s after starting; a missing "Music" key counts as music on, and only a stored 1
		// plays when the key exists.
		if (AudioManager.Instance != null)
		{
			if (PlayerPrefs.HasKey("Music"))
			{
				if (PlayerPrefs.GetInt("Music") == 1)
				{
					AudioManager.Instance.audioSourceMusic.clip = AudioManager.Instance.gamePlayMusic;
					// Play is skipped if music is already running, so the newly set clip starts
					// only when nothing is playing.
					if (!AudioManager.Instance.audioSourceMusic.isPlaying)
					{
						AudioManager.Instance.audioSourceMusic.Play();
					}
				}
			}
			else
			{

				AudioManager.Instance.audioSourceMusic.clip = AudioManager.Instance.gamePlayMusic;
				if (!AudioManager.Instance.audioSourceMusic.isPlaying)
				{
					AudioManager.Instance.audioSourceMusic.Play();
				}
			}

		}
	}

	/// <summary>
	/// Handles a given gameObject's state following delay.
	/// </summary>
	/// <param name="obj">Given GameObject</param>
	/// <param name="state">Given state to be set to GameobjectState</param>
	/// <returns>TimeDelay result.</returns>
	public IEnumerator GameObjectStateHandle(GameObject obj, bool state)
	{
		yield return new WaitForSeconds(0.3f);
		obj.SetActive(state);
	}



	/// <summary>
	/// Attached to a method to avoid multiple click of the emoticon.
	/// </summary>
	/// <returns></returns>
	public IEnumerator DisableEmoticon()
	{

		// Every emoticon button is locked for emotiConCoolDown seconds after the latest emoji. This
		// applies to received emojis too, so the local player cannot reply until the cooldown ends.
		emotiConCoolDowns++;
		for (int i = 0; i < emoticonButtons.Length; i++)
		{
			emoticonButtons[i].interactable = false;
		}

		yield return new WaitForSeconds(emotiConCoolDown);
		if (--emotiConCoolDowns > 0) yield break;

		for (int i = 0; i < emoticonButtons.Length; i++)
		{
			emoticonButtons[i].interactable = true;
		}
	}

	/// <summary>
	/// Handles the back to main menu operation.
	/// </summary>
	public void TestDestroy()
	{
		// The network and Facebook managers are destroyed so that returning to the menu does not
		// keep the old instances alongside new ones.
		if (NetworkManager.Instance != null)
		{
			Destroy(NetworkManager.Instance.gameObject);
		}

		if (FacebookManager.Instance != null)
		{
			Destroy(FacebookManager.Instance.gameObject);
		}
	}


}
