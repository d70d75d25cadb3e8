/*
 * Decides whether a newly placed card ends the game by forming a line of three cards with the same
 * owner and name on the board grid, and runs the win, loss and draw sequences and the return to
 * the main menu. CheckForMatch reads the cell's row and column, initialBoolSetter records which
 * one-step neighbours lie inside the min/max bounds, and intermediateChecker runs the line checks
 * case1 to case12, each of which appends a complete three-cell line to matchedPositions. A
 * non-empty list ends the game through TurnManager and starts GameEndingAnimations, which swaps
 * each matched card for a win or lose card, adjusts coins and trophies, and then shows the menu
 * and rematch buttons. DrawChecker and GameDrawAnimations are separate entry points for a full
 * board. Board cells, UI objects and prefabs come from ObjectManagerGPS.Instance, and sound comes
 * from AudioManager.Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// All board reads go through ObjectManagerGPS.Instance.boardCell[row][col], indexed by row first
/// and then by column, and they stay within min_row..max_row and min_col..max_col.
/// </summary>
public class ResultManager : MonoBehaviour
{
    /// <summary>
    /// Inclusive upper bounds for row and column indices. With the minimums at 0, the checks and
    /// DrawChecker's &lt;= loops cover indices 0 to 3, which is a 4 by 4 grid.
    /// </summary>
    public int max_row = 3, max_col = 3;
    /// <summary>
    /// Inclusive lower bounds. They stay at 0 unless they are set elsewhere, for example in the
    /// Inspector.
    /// </summary>
    public int min_row, min_col;
    /// <summary>
    /// Scratch flags that initialBoolSetter recomputes on every check. Each one says whether the
    /// cell one step lower or higher in row or column is inside the bounds. They only have meaning
    /// during the check that set them.
    /// </summary>
    public bool r_inc, r_dec, c_inc, c_dec;
    /// <summary>
    /// Set in Awake, so it refers to whichever ResultManager ran Awake last.
    /// </summary>
    public static ResultManager Instance;
    /// <summary>
    /// Cells of every line found by the latest CheckForMatch. Each matching case adds the placed
    /// cell again along with its two partners, so the placed cell can appear several times.
    /// </summary>
    public List<Transform> matchedPositions;
    /// <summary>
    /// False while CheckForMatch is working and true once it has finished, whether or not a line
    /// was found.
    /// </summary>
    public bool resultChecked;


    void Awake()
    {
        Instance = this;
        // The list is created once here and then only cleared and refilled, so any outside
        // reference to it stays valid between checks.
        matchedPositions = new List<Transform>();        
    }
    
    /// <summary>
    /// Precondition: posToCheck carries CellProperties whose cur_Card is already set. Every case
    /// method reads the placed card without a null test, and the ending coroutine reads its value
    /// and owner.
    /// </summary>
    public void CheckForMatch(Transform posToCheck)
    {
        resultChecked = false;
        Debug.Log(gameObject.name + ":: Checkformatch Called");

        CellProperties posProperties = posToCheck.GetComponent<CellProperties>();
        // Clearing first keeps lines from an earlier check from ending the game on this move.
        matchedPositions.Clear();       

        int row_posToCheck = posProperties.row_No ;
        int col_posToCheck = posProperties.col_No;

        // The flags must be set before intermediateChecker runs, because every case is gated on
        // them.
        initialBoolSetter(row_posToCheck, col_posToCheck);
        intermediateChecker(row_posToCheck, col_posToCheck);

        // An empty list means no case found three matching cards, and the game carries on.
        if (matchedPositions.Count == 0)
        {
            Debug.Log("No Patterns match for Cards");
            
        }
        else
        {
            TurnManager.Instance.SetGameEndedKey(true);
            // The placed card's value picks the replacement prefab and its owner picks the win or
            // loss path. StartCoroutine runs the coroutine up to its first yield before returning,
            // so the replacement cards already exist when resultChecked becomes true below.
            StartCoroutine(GameEndingAnimations(posProperties.cur_Card.GetComponent<CardProperties>().cardValue,posProperties.cur_Card.GetComponent<CardProperties>().cardOwner));
        }
        resultChecked = true; 
    }

    /// <summary>
    /// Each flag tests one step against the inclusive bounds. For example, with bounds 0..3, row 0
    /// and col 3 give r_dec false, r_inc true, c_dec true and c_inc false.
    /// </summary>
    void initialBoolSetter(int row, int col)
    {

        
        if (row - 1 >= min_row)
        {
            r_dec = true;
        }
        else
        {
            r_dec = false;
        }

        if (row + 1 <= max_row)
        {
            r_inc = true;
        }
        else
        {
            r_inc = false;
        }

        if (col - 1 >= min_col)
        {
            c_dec = true;
        }
        else
        {
            c_dec = false;
        }

        if (col + 1 <= max_col)
        {
            c_inc = true;
        }
        else
        {
            c_inc = false;
        }
        Debug.Log(gameObject.name + ":: initialBoolSetter Called");
    }

    /// <summary>
    /// A case runs only when every cell it reads is in range. The one-step flags cover neighbours,
    /// and the extra ±2 tests cover cells two steps away, so no index leaves the bounds. For
    /// example, row 2 and col 1 on bounds 0..3 run case1, case4, case5, case6, case8, case11 and
    /// case12, and skip case2, case3, case7, case9 and case10 because row+2 = 4 or col-2 = -1 falls
    /// outside.
    /// </summary>
    void intermediateChecker(int row, int col)
    {
        // Cases 1 to 4 look for a straight line that starts at the placed cell and extends two
        // cells in one direction, so they need the two-step bound as well as the flag.
        if (r_dec == true && (row - 2) >= min_row)
            case1(row, col);

        if (r_inc == true && (row + 2) <= max_row)
            case2(row, col);

        if (c_dec == true && (col - 2) >= min_col)
            case3(row, col);

        if (c_inc == true && (col + 2) <= max_col)
            case4(row, col);

        // case5 reads only row-1 and row+1, so one step each way is enough. The placed cell is the
        // middle of a vertical line.
        if (r_dec == true && r_inc == true)
            case5(row, col);

        if (c_dec == true && c_inc == true)
            case6(row, col);

        // Cases 7 to 10 are diagonals that start at the placed cell, so both axes need two steps
        // of room.
        if (r_dec == true && c_dec == true && (row - 2) >= min_row && (col - 2) >= min_col)
            case7(row, col);

        if (r_dec == true && c_inc == true && (row - 2) >= min_row && (col + 2) <= max_col)
            case8(row, col);

        if (r_inc == true && c_dec == true && (row + 2) <= max_row && (col - 2) >= min_col)
            case9(row, col);

        if (r_inc == true && c_inc == true && (row + 2) <= max_row && (col + 2) <= max_col)
            case10(row, col);

        // Both diagonals through the placed cell read all four diagonal neighbours, so every flag
        // must be true.
        if (r_inc == true && c_inc == true && r_dec == true && c_dec == true)
        {
            case11(row, col);
            case12(row, col);
        }

        Debug.Log(gameObject.name + ":: intermediateChecker Completed");
    }

    /// <summary>
    /// Returns true only when every cell in the bounds is occupied and no Special card is found in
    /// the choice card holder. The first empty cell returns false immediately.
    /// </summary>
    public bool DrawChecker()
    {

        for (int i = min_row; i<= max_row; i++)
        {
            for (int j = min_col; j <= max_col; j++)
            {
                if (ObjectManagerGPS.Instance.boardCell[i][j].GetComponent<CellProperties>().isOccupied == false)
                    return false;
            }
        }

        // GetComponentsInChildren without includeInactive returns only active components, and it
        // includes the holder's own component if it has one.
        CardProperties[] cards = ObjectManagerGPS.Instance.choiceCardHolder.GetComponentsInChildren<CardProperties>();
        for (int i = 0; i < cards.Length; i++)
        {
          // A single Special card among them is enough to report that there is no draw.
          if(cards[i].cardType == CardType.Special)
            {
              return false;                
            }
        }        

        return true;
        
    }

    /// <summary>
    /// Hides the board and hand objects, spawns the draw animation at the scene root, and plays the
    /// draw clip. After 3.5 seconds it shows an ad and then the menu and rematch buttons.
    /// </summary>
    public IEnumerator GameDrawAnimations()
    {
        ObjectManagerGPS.Instance.DrawButton.SetActive(false);
        ObjectManagerGPS.Instance.boardBackGround.SetActive(false);
        ObjectManagerGPS.Instance.choiceCardHolder.SetActive(false);
        ObjectManagerGPS.Instance.cardHolder.gameObject.SetActive(false);

        // A null parent places the animation at the scene root, so hiding the board objects above
        // does not hide it.
        Instantiate(ObjectManagerGPS.Instance.drawAnimation, null);

        AudioManager.Instance.audioSource.clip = AudioManager.Instance.draw;
        AudioManager.Instance.audioSource.Play();
        yield return new WaitForSeconds(3.5f);

        UnityAdsManager.Instance.ShowAd();

        ObjectManagerGPS.Instance.GoBackTOMenuButton.SetActive(true);
        ObjectManagerGPS.Instance.RematchButton.SetActive(true);

    }

    /// <summary>
    /// cardVal is cast to int and used as an index into Player_WinCards or Opponent_WinCards, so
    /// each array needs an entry at every value that can reach here. Only CardOwner.local takes the
    /// win path; any other owner takes the loss path.
    /// </summary>
    public IEnumerator GameEndingAnimations(CardValue cardVal,CardOwner cardOwner)
    {

        if (cardOwner == CardOwner.local)
        {
            int val = (int)cardVal;

            // Duplicates in matchedPositions are visited again. A cell listed twice gets two
            // replacement cards, and its old card is deactivated twice.
            foreach (Transform placeholder in matchedPositions)
            {
                GameObject obj_old = placeholder.GetComponent<CellProperties>().cur_Card.gameObject;
                
                Vector3 cellPos = placeholder.position;
                // The replacement is placed at the cell's x and y but at a fixed depth of -2,
                // whatever the cell's own z is.
                cellPos.z = -2;
                
                // The replacement is parented under cardHolder, so it disappears when cardHolder
                // is hidden after the pause below.
                Instantiate(ObjectManagerGPS.Instance.Player_WinCards[val], cellPos, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);

                // Setting the clip and calling Play for every cell restarts the same clip each
                // time. Several matched cells therefore give one audible playback, started by the
                // last cell.
                AudioManager.Instance.audioSource.clip = AudioManager.Instance.inMatchWin;
                AudioManager.Instance.audioSource.Play();

                
                // The old card is deactivated rather than destroyed, and the cell's cur_Card still
                // points at it.
                obj_old.SetActive(false);
            }
            
        }
        else
        {
            // The loss path mirrors the win path, using the opponent's win cards and the
            // inMatchLose clip.
            int val = (int)cardVal;

            foreach (Transform placeholder in matchedPositions)
            {
                GameObject obj_old = placeholder.GetComponent<CellProperties>().cur_Card.gameObject;
                
                Vector3 cellPos = placeholder.position;
                cellPos.z = -2;
                
                Instantiate(ObjectManagerGPS.Instance.Opponent_WinCards[val], cellPos, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
                AudioManager.Instance.audioSource.clip = AudioManager.Instance.inMatchLose;
                AudioManager.Instance.audioSource.Play();

                obj_old.SetActive(false);
            }
            
        }

        // The 2-second pause leaves the replaced cards on screen before the board, hand and card
        // holder are hidden.
        yield return new WaitForSeconds(2f);

        ObjectManagerGPS.Instance.DrawButton.SetActive(false);
        ObjectManagerGPS.Instance.boardBackGround.SetActive(false);
        ObjectManagerGPS.Instance.choiceCardHolder.SetActive(false);
        ObjectManagerGPS.Instance.cardHolder.gameObject.SetActive(false);
        

        // Holds whichever of the win or lose animations is spawned, so the freeze and hide steps
        // below work for both paths.
        GameObject Anim = null;

        if (cardOwner == CardOwner.local)
        {
            // The winner gains 100 coins. The new total is stored locally as an int under "Coins"
            // and sent through NotificationManager.UpdateCoins with the player's id.
            GPGDemo.Instance.coinsValue += 100;
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));

            // The trophy count goes up by one and is stored as a string under "Trophy", unlike
            // coins, before being submitted to the leaderboard.
            GPGDemo.Instance.trophyValue++;
            PlayerPrefs.SetString("Trophy", GPGDemo.Instance.trophyValue.ToString());
            GPGDemo.Instance.OnAddScoreToLeaderBorad(GPGDemo.Instance.trophyValue, "YOUR_LEADERBOARD_ID");

            TurnManager.Instance.turnDurationText.gameObject.SetActive(false);
            Anim = Instantiate(ObjectManagerGPS.Instance.winAnimation, null);
            AudioManager.Instance.audioSource.clip = AudioManager.Instance.victory;
            AudioManager.Instance.audioSource.Play();
            
        }
        else
        {
            // The loser's balance drops by 100 with no floor applied here, so 60 becomes -40.
            // Trophies are not changed on a loss.
            GPGDemo.Instance.coinsValue -= 100;
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));

            TurnManager.Instance.turnDurationText.gameObject.SetActive(false);
            Anim = Instantiate(ObjectManagerGPS.Instance.loseAnimation, null);

            AudioManager.Instance.audioSource.clip = AudioManager.Instance.lose;
            AudioManager.Instance.audioSource.Play();
        }        

        // After 4 seconds, timeScale 0 freezes the Spine skeleton on its current pose, and after 3
        // more seconds it is hidden. Counting the earlier 2-second pause, the ad and buttons
        // appear about 9 seconds after the cards are replaced.
        yield return new WaitForSeconds(4);

        Anim.GetComponent<SkeletonAnimation>().timeScale = 0;

        yield return new WaitForSeconds(3);
        Anim.SetActive(false);

        UnityAdsManager.Instance.ShowAd();

        ObjectManagerGPS.Instance.GoBackTOMenuButton.SetActive(true);
        ObjectManagerGPS.Instance.RematchButton.SetActive(true);
    }

    /// <summary>
    /// Leaves the Photon room only when in one. It resets the loading bar and clears both role
    /// flags so no host or guest role carries over, then starts the main screen load.
    /// </summary>
    public void GoBackToMainMenu()
    {
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        ObjectManagerGPS.Instance.OverLayBackGround.SetActive(true);
        ObjectManagerGPS.Instance.connectionStatus.SetActive(false);
        // GetComponentInChildren returns the first Image found on the bar object or its children.
        ObjectManagerGPS.Instance.LoadingBar.GetComponentInChildren<Image>().fillAmount = 0;
        NetworkManager.Instance.IsHostPlayer = false;
        NetworkManager.Instance.IsGuestPlayer = false;
        StartCoroutine(LoadMainScreen());
    }

    /// <summary>
    /// The bar must have children named LoadingBarFill, PercentageShadow and Percentage.
    /// Transform.Find returns null for a missing child, and the GetComponent call on it would then
    /// throw.
    /// </summary>
    IEnumerator LoadMainScreen()
    {
        var fillImage = ObjectManagerGPS.Instance.LoadingBar.transform.Find("LoadingBarFill").GetComponent<Image>();
        var shadowText = ObjectManagerGPS.Instance.LoadingBar.transform.Find("PercentageShadow").GetComponent<Text>();
        var percentText = ObjectManagerGPS.Instance.LoadingBar.transform.Find("Percentage").GetComponent<Text>();
        shadowText.text = "0%";
        percentText.text = "10%";
        fillImage.fillAmount = 0;

        // The load is asynchronous, so the loop below can update the percentage text while it
        // runs.
        AsyncOperation operation = SceneManager.LoadSceneAsync("MainScreen");
        while (!operation.isDone)
        {
            // Progress runs from 0 to 1 and is scaled to a whole percentage, truncating, so 0.456
            // shows as 45%. Only the two texts change in the loop; the fill image stays at 0.
            var progress = (int) (operation.progress * 100);
            shadowText.text = progress + "%";
            percentText.text = progress + "%";
            // Yielding null waits one frame between text updates.
            yield return null;
        }
    }


    /// <summary>
    /// Checks the placed cell with row-1 and row-2 in the same column. The second neighbour is
    /// examined only after the first one matches, and temp is added only when all three match, so a
    /// run of two adds nothing.
    /// </summary>
    void case1(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        // An empty neighbour has a null cur_Card, which ends the case without a match.
        if (ObjectManagerGPS.Instance.boardCell[row - 1][col].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row - 1][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            // A match needs the same cardOwner and cardName as the placed card. cardValue is not
            // compared.
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row - 1][col]);
                if (ObjectManagerGPS.Instance.boardCell[row - 2][col].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row - 2][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        match = true;
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row - 2][col]);
                    }
                }
            }
        }
        if (match == true)
        {
            // AddRange appends without removing duplicates, so the placed cell is added once for
            // each case that matches.
            matchedPositions.AddRange(temp);
            Debug.Log("Case 1");
        }
        else
        {
            Debug.Log("not Case 1");
        }
    }

    /// <summary>
    /// Same pattern as case1, going downward in row index: row+1, then row+2.
    /// </summary>
    void case2(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row + 1][col].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row + 1][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row + 1][col]);
                if (ObjectManagerGPS.Instance.boardCell[row + 2][col].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row + 2][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row + 2][col]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 2");
        }
        else
        {
            Debug.Log("not Case 2");
        }
    }

    /// <summary>
    /// Same pattern along the row, going left: col-1, then col-2.
    /// </summary>
    void case3(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row][col - 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row][col - 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row][col - 1]);
                if (ObjectManagerGPS.Instance.boardCell[row][col - 2].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row][col - 2].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col - 2]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 3");
        }
        else
        {
            Debug.Log("not Case 3");
        }
    }

    /// <summary>
    /// Same pattern along the row, going right: col+1, then col+2.
    /// </summary>
    void case4(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row][col + 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row][col + 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row][col + 1]);
                if (ObjectManagerGPS.Instance.boardCell[row][col + 2].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row][col + 2].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col + 2]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 4");
        }
        else
        {
            Debug.Log("not Case 4");
        }
    }

    /// <summary>
    /// Reads row+1 first and row-1 second, so the placed cell sits in the middle of a vertical line
    /// of three.
    /// </summary>
    void case5(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row + 1][col].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row + 1][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row + 1][col]);
                if (ObjectManagerGPS.Instance.boardCell[row - 1][col].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row - 1][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row - 1][col]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 5");
        }
        else
        {
            Debug.Log("not Case 5");
        }
    }

    /// <summary>
    /// Reads col+1 first and col-1 second, so the placed cell sits in the middle of a horizontal
    /// line of three.
    /// </summary>
    void case6(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row][col + 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row][col + 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row][col + 1]);
                if (ObjectManagerGPS.Instance.boardCell[row][col - 1].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row][col - 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col - 1]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 6");
        }
        else
        {
            Debug.Log("not Case 6");
        }
    }

    /// <summary>
    /// Diagonal going up and left: (row-1, col-1), then (row-2, col-2).
    /// </summary>
    void case7(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row - 1][col - 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row - 1][col - 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row - 1][col - 1]);
                if (ObjectManagerGPS.Instance.boardCell[row - 2][col - 2].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row - 2][col - 2].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row - 2][col - 2]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 7");
        }
        else
        {
            Debug.Log("not Case 7");
        }
    }

    /// <summary>
    /// Diagonal going up and right: (row-1, col+1), then (row-2, col+2).
    /// </summary>
    void case8(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row - 1][col + 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row - 1][col + 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row - 1][col + 1]);
                if (ObjectManagerGPS.Instance.boardCell[row - 2][col + 2].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row - 2][col + 2].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row - 2][col + 2]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 8");
        }
        else
        {
            Debug.Log("not Case 8");
        }
    }

    /// <summary>
    /// Diagonal going down and left: (row+1, col-1), then (row+2, col-2).
    /// </summary>
    void case9(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row + 1][col - 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row + 1][col - 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row + 1][col - 1]);
                if (ObjectManagerGPS.Instance.boardCell[row + 2][col - 2].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row + 2][col - 2].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row + 2][col - 2]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 9");
        }
        else
        {
            Debug.Log("not Case 9");
        }
    }

    /// <summary>
    /// Diagonal going down and right: (row+1, col+1), then (row+2, col+2).
    /// </summary>
    void case10(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row + 1][col + 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row + 1][col + 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row + 1][col + 1]);
                if (ObjectManagerGPS.Instance.boardCell[row + 2][col + 2].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row + 2][col + 2].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row + 2][col + 2]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 10");
        }
        else
        {
            Debug.Log("not Case 10");
        }
    }

    /// <summary>
    /// Placed cell in the middle of the diagonal through (row+1, col-1) and (row-1, col+1). For
    /// example, at (1,1) it reads (2,0) and then (0,2).
    /// </summary>
    void case11(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row + 1][col - 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row + 1][col - 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row + 1][col - 1]);
                if (ObjectManagerGPS.Instance.boardCell[row - 1][col + 1].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row - 1][col + 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row - 1][col + 1]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 11");
        }
        else
        {
            Debug.Log("not Case 11");
        }
    }

    /// <summary>
    /// Placed cell in the middle of the diagonal through (row+1, col+1) and (row-1, col-1). For
    /// example, at (1,1) it reads (2,2) and then (0,0).
    /// </summary>
    void case12(int row, int col)
    {
        List<Transform> temp = new List<Transform>();
        CardProperties c = ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
        temp.Add(ObjectManagerGPS.Instance.boardCell[row][col]);
        bool match = false;
        if (ObjectManagerGPS.Instance.boardCell[row + 1][col + 1].GetComponent<CellProperties>().cur_Card != null)
        {
            CardProperties c2 = ObjectManagerGPS.Instance.boardCell[row + 1][col + 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
            if (c2.cardOwner == c.cardOwner && c2.cardName == c.cardName)
            {
                temp.Add(ObjectManagerGPS.Instance.boardCell[row + 1][col + 1]);
                if (ObjectManagerGPS.Instance.boardCell[row - 1][col - 1].GetComponent<CellProperties>().cur_Card != null)
                {
                    CardProperties c3 = ObjectManagerGPS.Instance.boardCell[row - 1][col - 1].GetComponent<CellProperties>().cur_Card.GetComponent<CardProperties>();
                    if (c3.cardOwner == c.cardOwner && c3.cardName == c.cardName)
                    {
                        temp.Add(ObjectManagerGPS.Instance.boardCell[row - 1][col - 1]);
                        match = true;
                    }
                }
            }
        }
        if (match == true)
        {
            matchedPositions.AddRange(temp);
            Debug.Log("Case 12");
        }
        else
        {
            Debug.Log("not Case 12");
        }
    }
}
