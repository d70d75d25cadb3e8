using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Carries the turns of a match: the host moves first and each move hands the turn over. The room
/// keys tell both players whether the game has started or ended.
/// </summary>
public class TurnManager : PunBehaviour
{
    public static TurnManager Instance;

    public const string GameStarted = "GameStarted";
    public const string GameEnded = "GameEnded";
    public const string ShowTurnDuration = "ShowTurnDuration";
    public const string FinishedTurn = "FinishedTurn";

    /// <summary>
    /// Moves made so far; both players count every move, so the numbers agree between moves.
    /// </summary>
    public int Turn;
    public bool gameIsRunning;
    public bool showTurnDuration;
    public Text turnDurationText;
    public float turnPopUpTime = 1.5f;
    float turnStartTime;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(ObjectManagerGPS.Instance.HandleGamePlaySound());
        gameIsRunning = true;
        showTurnDuration = true;
        turnStartTime = Time.time;

        if (NetworkManager.Instance != null && NetworkManager.Instance.IsHostPlayer)
        {
            Hashtable roomProps = new Hashtable();
            roomProps[GameStarted] = true;
            roomProps[GameEnded] = false;
            roomProps[ShowTurnDuration] = true;
            PhotonNetwork.room.SetCustomProperties(roomProps);
            StartCoroutine(StartFirstTurn());
        }
    }

    // The first cards are dealt in InitialCardGeneration.Start, so the host's turn starts a frame
    // later, when they are there to be unlocked.
    IEnumerator StartFirstTurn()
    {
        yield return null;
        StartTurn();
    }

    void Update()
    {
        if (showTurnDuration && gameIsRunning)
        {
            turnDurationText.text = string.Empty + (int)(Time.time - turnStartTime);
        }
    }

    public void SetGameEndedKey(bool state)
    {
        gameIsRunning = !state;
        Hashtable roomProps = new Hashtable();
        roomProps[GameEnded] = state;
        PhotonNetwork.room.SetCustomProperties(roomProps);
    }

    /// <summary>
    /// True starts the local player's turn, false ends it; each call is one move made.
    /// </summary>
    public void SetFinishedTurnKey(bool state)
    {
        Turn++;
        turnStartTime = Time.time;
        Hashtable playerProps = new Hashtable();
        playerProps[FinishedTurn] = state;
        PhotonNetwork.player.SetCustomProperties(playerProps);

        if (state)
        {
            StartTurn();
        }
        else
        {
            ObjectManagerGPS.Instance.CardColliders(false);
        }
    }

    void StartTurn()
    {
        Debug.Log("Your turn :: Turn = " + Turn);
        ObjectManagerGPS.Instance.tempRotate();
        ObjectManagerGPS.Instance.BombHandlerLocal();
        StartCoroutine(ShowTurnPopUp());
        // On the second source, so the opponent's card sound that came with the turn plays on.
        AudioManager.Instance.audioSourceSecondary.clip = AudioManager.Instance.yourTurnSFX;
        AudioManager.Instance.audioSourceSecondary.Play();
    }

    IEnumerator ShowTurnPopUp()
    {
        ObjectManagerGPS.Instance.turnPopUp.SetActive(true);
        yield return new WaitForSeconds(turnPopUpTime);
        ObjectManagerGPS.Instance.turnPopUp.SetActive(false);
    }

    /// <summary>
    /// Locks the cards once the local move is done. A full board with no special card left ends
    /// the game in a draw on both players.
    /// </summary>
    public void PlayerMoveCompleteCallback()
    {
        ObjectManagerGPS.Instance.CardColliders(false);

        if (gameIsRunning && ResultManager.Instance.DrawChecker())
        {
            RaiseEventCheck.Instance.RaiseTheEvent("Game Draw", 7);
            SetGameEndedKey(true);
            StartCoroutine(ResultManager.Instance.GameDrawAnimations());
        }
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(GameEnded) && (bool)propertiesThatChanged[GameEnded])
        {
            gameIsRunning = false;
        }
        if (propertiesThatChanged.ContainsKey(ShowTurnDuration))
        {
            showTurnDuration = (bool)propertiesThatChanged[ShowTurnDuration];
        }
    }
}
