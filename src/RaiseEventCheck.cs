/*
 * Synchronises card plays between two players over Photon events. Each local play is encoded as an
 * underscore-separated string of integers, sent with RaiseEvent under a numeric code, and applied
 * to the board at once. The same string arriving from the other client is parsed, checked against
 * the 4x4 board and replayed through a matching remote handler. Board state lives in the
 * CellProperties of ObjectManagerGPS.Instance.boardCell, whose isOccupied, isHole, isBombAffected
 * and cur_Card fields both paths change. Random choices such as the box index and thunder cells
 * are drawn once by the sender and shipped in the content, so both clients show the same outcome.
 * Local paths clear the finished-turn key and report through PlayerMoveCompleteCallback, while
 * remote paths set the key to true when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using System.Linq;
using System;

public class RaiseEventCheck : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several of these components wake, the last one assigned is the one
    /// other scripts reach.
    /// </summary>
    public static RaiseEventCheck Instance;
    /// <summary>
    /// Separate from the eventCode parameter of OnEvent, which shadows it, so the dispatch there
    /// reads the parameter and not this field.
    /// </summary>
    public byte eventCode;
    public int row, col, index;
    [Header("NormalCards")]
    public GameObject[] objToSpawnLocal;
    public GameObject[] objToSpawnRemote;
    [Header("Special Cards")]
    public GameObject bombCardAnim;
    /// <summary>
    /// Parallel to the card prefab arrays: one box index picks the box animation and then the card
    /// that replaces it, so element i of each must belong together. The local index is drawn from 0
    /// to 3, so four entries are needed.
    /// </summary>
    public GameObject[] boxCardAnimLocal, boxCardAnimRemote;
    public GameObject holeCardAnim;

    public GameObject thunderAnim;
    /// <summary>
    /// Seconds between a local bomb's animation spawn and its sound; the remote bomb handler plays
    /// its sound at once.
    /// </summary>
    public float bombSFXDelay = 0.3f;

    private void Awake()
    {
        // Only logs; adding a handler to a null delegate still yields a delegate holding just this
        // handler, so the subscription below works either way.
        if (PhotonNetwork.OnEventCall == null)
        {
            Debug.Log("Eventcall is null");
        }
        // Paired with the removal in OnDestroy, so a destroyed component stops receiving events.
        PhotonNetwork.OnEventCall += this.OnEvent;
        Instance = this;

    }

    void Start()
    {

    }


    void Update()
    {

    }


    /// <summary>
    /// Runs for every incoming Photon event. Codes 0 to 6 carry a string and cast it directly, so a
    /// non-string payload under those codes throws InvalidCastException; codes 7 to 12 ignore the
    /// content and only call into other managers.
    /// </summary>
    private void OnEvent(byte eventCode, object contentGot, int senderId)
    {
        Debug.Log("OnEvent Called ::eventcode::" + eventCode + "Contentgot:::" + contentGot + "senderId:::" + senderId);

        if (eventCode == 0)
        {
            Debug.Log("eventcode 0");
            string content = (string)contentGot;
            // Event 0: the opponent placed a normal card, content row_col_value.
            OpponentCardHandler(content);
        }
        else if (eventCode == 1)
        {
            Debug.Log("eventcode 1");
            string content = (string)contentGot;
            // Event 1: bomb, content row_col.
            BombCardHandlerRemote(content);
        }
        else if (eventCode == 2)
        {
            Debug.Log("eventcode 2");
            string content = (string)contentGot;
            // Event 2: box, content row_col_index, where index is the sender's random draw.
            BoxCardHandlerRemote(content);
        }
        else if (eventCode == 3)
        {
            Debug.Log("eventcode 3");
            string content = (string)contentGot;
            // Event 3: hole, content row_col.
            HoleCardHandlerRemote(content);
        }
        else if (eventCode == 4)
        {
            Debug.Log("eventcode 4");
            string content = (string)contentGot;
            // Event 4: thunder, six coordinates. It runs as a coroutine because the three strikes
            // are paced one second apart.
            StartCoroutine(ThunderCardHandlerRemote(content));
        }
        else if (eventCode == 5)
        {
            Debug.Log("eventCode 5");
            string content = (string)contentGot;
            ObjectManagerGPS.Instance.EmotiConHandlerRemote(content);
        }
        else if (eventCode == 6)
        {
            Debug.Log("eventcode 6");
            string content = (string)contentGot;
            ObjectManagerGPS.Instance.BombHandlerRemote(content);
        }
        else if (eventCode == 7)
        {
            Debug.Log("eventcode 7");
            StartCoroutine(ResultManager.Instance.GameDrawAnimations());
        }
        else if (eventCode == 8)
        {
            Debug.Log("EventCode 8");
            ObjectManagerGPS.Instance.RematchNotificationReceived();
        }
        else if (eventCode == 9)
        {
            Debug.Log("EventCode 9::::" + contentGot);
            ObjectManagerGPS.Instance.OtherPlayerRequestedDraw();

        }
        else if (eventCode == 10)
        {
            Debug.Log("Evntcode 10::" + contentGot);
            ObjectManagerGPS.Instance.DrawRequestAccepted();
        }
        else if (eventCode == 11)
        {
            Debug.Log("EventCode 11::" + contentGot);
            ObjectManagerGPS.Instance.DrawRequestDeclined();
        }
        else if (eventCode == 12)
        {
            Debug.Log("eventcode 12 ");
            NetworkManager.Instance.RematchRequestAccepted();
        }
    }
    /// <summary>
    /// Every event this class sends carries a string, matching the casts in OnEvent. Delivery is
    /// reliable because a lost event would leave the two boards out of step, with no resend shown.
    /// </summary>
    public void RaiseTheEvent(string content, byte eventCode)
    {
        Debug.Log("Raise the Event Called :::ContenPhotonNetwork.OnEventCall += this.OnEvent;t::" + content + ":::" + eventCode);
        bool reliable = true;
        PhotonNetwork.RaiseEvent(eventCode, content, reliable, null);
    }

    /// <summary>
    /// Only normal cards are sent from here; special cards go through SpecialCardHandlerLocal.
    /// PlayerMoveCompleteCallback runs whatever the type, including the special branch, which only
    /// logs.
    /// </summary>
    public void CardSelectionHandler(CardType type, CardValue value, Transform cur_Pos)
    {

        if (type == CardType.Normal)
        {


            Debug.Log(cur_Pos.name);
            CellProperties temp = cur_Pos.GetComponent<CellProperties>();
            // Example: a card whose CardValue casts to 2, on row 1, column 3, gives "1_3_2", which
            // OpponentCardHandler parses back into the same three ints.
            string content = temp.row_No + "_" + temp.col_No + "_" + ((int)value); // r_c_i
            RaiseTheEvent(content, 0);
            // Set false after sending; the remote handlers on the other side set it true once they
            // have applied the move.
            TurnManager.Instance.SetFinishedTurnKey(false);

        }
        else
        {
            Debug.Log("Special Case");
        }

        TurnManager.Instance.PlayerMoveCompleteCallback();

    }


    /// <summary>
    /// Replays event 0: places the opponent's card prefab on the named cell and runs the match
    /// check, as the local placement would.
    /// </summary>
    void OpponentCardHandler(string content)
    {
        int[] values;
        // Drops content that lacks three ints, lies off the 4x4 board or names a prefab index
        // outside objToSpawnRemote, so a bad payload is logged instead of indexing out of range.
        if (!TryParseValues(content, 3, out values) || !IsBoardCell(values[0], values[1]) ||
            values[2] < 0 || values[2] >= objToSpawnRemote.Length)
        {
            Debug.Log("OpponentCardHandler invalid content:::" + content);
            return;
        }
        int r = values[0];
        int c = values[1];
        int i = values[2];
        Debug.Log("OpponentCardHandler Content:::" + content);
        //  note that objToSpawnRemote holds the cards shown for the opponent
        GameObject curCard = Instantiate(objToSpawnRemote[i], ObjectManagerGPS.Instance.boardCell[r][c].position,
                                              Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
        AudioManager.Instance.NormalCardSFX(i);

        // Cell flags and cur_Card are set before CheckForMatch, so the match check sees the new
        // card.
        ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().isOccupied = true;
        ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().cur_Card = curCard.transform;
        curCard.GetComponent<SkeletonAnimation>().timeScale = 1f;

        ResultManager.Instance.CheckForMatch(ObjectManagerGPS.Instance.boardCell[r][c]);

        TurnManager.Instance.SetFinishedTurnKey(true);
  
    }
    /// <summary>
    /// Each case sends its event before applying the effect locally, using the same content, so the
    /// box index and thunder cells drawn here are what the other client replays. The local handlers
    /// call PlayerMoveCompleteCallback themselves; the default case sends nothing and calls
    /// nothing.
    /// </summary>
    public void SpecialCardHandlerLocal(CardName cardname, Transform curTarget)
    {

        
        CellProperties curCellProp = curTarget.GetComponent<CellProperties>();
        string content = null;

        switch (cardname)
        {
            case CardName.bomb:
                Debug.Log("Bomb special card process");

                content = curCellProp.row_No + "_" + curCellProp.col_No;
                RaiseTheEvent(content, 1);

                TurnManager.Instance.SetFinishedTurnKey(false);
                BombCardHandlerLocal(curTarget);

                break;
            case CardName.box:
                Debug.Log("Box special card process");
                // The int overload of Random.Range excludes the upper bound, so index is 0, 1, 2
                // or 3.
                int index = UnityEngine.Random.Range(0, 4);
                content = curCellProp.row_No + "_" + curCellProp.col_No + "_" + index;
                RaiseTheEvent(content, 2);
                TurnManager.Instance.SetFinishedTurnKey(false);


                BoxCardHandlerLocal(curTarget, index);
                break;
            case CardName.hole:
                Debug.Log("Hole special card process");
                content = curCellProp.row_No + "_" + curCellProp.col_No;
                RaiseTheEvent(content, 3);
                TurnManager.Instance.SetFinishedTurnKey(false);

                HoleCardHandlerLocal(curTarget);

                break;
            case CardName.thunder:
                Debug.Log("Thunder special card process");
                // A string such as "1_2_0_3_3_3_": three row/column pairs with a trailing
                // underscore.
                content = ThunderRandomPosGenerator();
                RaiseTheEvent(content, 4);
                TurnManager.Instance.SetFinishedTurnKey(false);

                StartCoroutine(ThunderCardHandlerLocal(content));
                break;
            default:
                Debug.Log("dafault case for special card");
                break;

        }
    }
    // bomb card local and remote
    void BombCardHandlerLocal(Transform curTarget)
    {
        CellProperties curCellProp = curTarget.GetComponent<CellProperties>();
        // An occupied cell's card shrinks to zero over 0.2 s and is destroyed when the tween ends,
        // while the reference is dropped at once.
        if (curCellProp.isOccupied)
        {

            Debug.Log("BombCardHandlerLocal called if part");
            Transform temp = curCellProp.cur_Card;
            Debug.Log(temp.name);
            temp.DOScale(Vector3.zero, 0.2f);
            Destroy(temp.gameObject, 0.2f);
            curCellProp.cur_Card = null;
        }


        GameObject animObj = Instantiate(bombCardAnim, ObjectManagerGPS.Instance.boardCell[curCellProp.row_No][curCellProp.col_No].position, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);

        StartCoroutine(BombSFXDelay());
        // The bombed cell stays isOccupied with no card and is flagged isBombAffected. Thunder
        // strikes, hole plays and ThunderRandomPosGenerator all treat such a cell as blocked.
        ObjectManagerGPS.Instance.boardCell[curCellProp.row_No][curCellProp.col_No].GetComponent<CellProperties>().isOccupied = true;
        ObjectManagerGPS.Instance.boardCell[curCellProp.row_No][curCellProp.col_No].GetComponent<CellProperties>().isBombAffected = true;
        ObjectManagerGPS.Instance.boardCell[curCellProp.row_No][curCellProp.col_No].GetComponent<CellProperties>().cur_Card = null;
        // These three lists are appended together, so one index in bombAnimHolder, bombAnimCard
        // and TurnCountForBomb refers to the same bomb: its cell, its animation object and the
        // turn it was played on.
        ObjectManagerGPS.Instance.bombAnimHolder.Add(ObjectManagerGPS.Instance.boardCell[curCellProp.row_No][curCellProp.col_No]);
        ObjectManagerGPS.Instance.bombAnimCard.Add(animObj.transform);
        ObjectManagerGPS.Instance.TurnCountForBomb.Add(TurnManager.Instance.Turn);
        TurnManager.Instance.PlayerMoveCompleteCallback();
    }
    /// <summary>
    /// Delays only the sound; the animation object already exists when this starts.
    /// </summary>
    IEnumerator BombSFXDelay()
    {
        yield return new WaitForSeconds(bombSFXDelay);
        AudioManager.Instance.SpecialCardSFX(0);
    }
    /// <summary>
    /// Mirrors BombCardHandlerLocal for event 1. It plays the sound without delay and ends with
    /// SetFinishedTurnKey(true) instead of PlayerMoveCompleteCallback.
    /// </summary>
    void BombCardHandlerRemote(string content)
    {
        int[] values;
        if (!TryParseValues(content, 2, out values) || !IsBoardCell(values[0], values[1]))
        {
            Debug.Log("BombCardHandlerRemote invalid content:::" + content);
            return;
        }
        int r = values[0], c = values[1];
        Debug.Log("BombCardHandlerRemote Content:::" + content);
        if (ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().isOccupied)
        {

            Transform temp = ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().cur_Card;
            Debug.Log(temp.name);
            temp.DOScale(Vector3.zero, 0.2f);
            Destroy(temp.gameObject, 0.2f);
            ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().cur_Card = null;
        }

        GameObject animObj = Instantiate(bombCardAnim, ObjectManagerGPS.Instance.boardCell[r][c].position, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
        AudioManager.Instance.SpecialCardSFX(0);
        ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().isOccupied = true;
        ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().isBombAffected = true;
        ObjectManagerGPS.Instance.boardCell[r][c].GetComponent<CellProperties>().cur_Card = null;
        ObjectManagerGPS.Instance.bombAnimHolder.Add(ObjectManagerGPS.Instance.boardCell[r][c]);

        ObjectManagerGPS.Instance.bombAnimCard.Add(animObj.transform);
        ObjectManagerGPS.Instance.TurnCountForBomb.Add(TurnManager.Instance.Turn);
        TurnManager.Instance.SetFinishedTurnKey(true);

    }

    // box card local and remote

    void BoxCardHandlerLocal(Transform curTarget, int index)
    {
        CellProperties curCellProp = curTarget.GetComponent<CellProperties>();
        // The index comes from SpecialCardHandlerLocal's draw and is not range-checked here,
        // unlike the remote path.
        StartCoroutine(BoxCardAnimation(index, curCellProp.row_No, curCellProp.col_No, true));

    }
    public void BoxCardHandlerRemote(string content)
    {
        int[] values;
        // The index must be valid for both the box animation and the card prefab arrays, as
        // BoxCardAnimation uses it in both.
        if (!TryParseValues(content, 3, out values) || !IsBoardCell(values[0], values[1]) ||
            values[2] < 0 || values[2] >= boxCardAnimRemote.Length || values[2] >= objToSpawnRemote.Length)
        {
            Debug.Log("BoxCardHandlerRemote invalid content:::" + content);
            return;
        }
        int r = values[0], c = values[1], index = values[2];
        StartCoroutine(BoxCardAnimation(index, r, c, false));

    }

    //hole card local and remote
    void HoleCardHandlerLocal(Transform curTarget)
    {

        // Local and remote holes share HoleCardAnimatiom; the flag only picks how the turn is
        // closed.
        HoleCardAnimatiom(curTarget.GetComponent<CellProperties>(), true);
    }
    void HoleCardHandlerRemote(string content)
    {
        int[] values;
        if (!TryParseValues(content, 2, out values) || !IsBoardCell(values[0], values[1]))
        {
            Debug.Log("HoleCardHandlerRemote invalid content:::" + content);
            return;
        }
        HoleCardAnimatiom(ObjectManagerGPS.Instance.boardCell[values[0]][values[1]].GetComponent<CellProperties>(), false);
    }

    /// <summary>
    /// Splits on '_' and parses the first count parts as ints, returning false on null, too few
    /// parts or any non-integer part.
    /// </summary>
    private static bool TryParseValues(string content, int count, out int[] values)
    {
        // Allocated before any check, so callers get a zero-filled array on failure and must act
        // only on a true result.
        values = new int[count];
        if (content == null) return false;
        string[] parts = content.Split('_');
        // Extra parts are ignored. "0_1_2_3_3_0_" splits into seven parts with an empty last one,
        // and with count 6 only the first six are parsed.
        if (parts.Length < count) return false;
        for (int k = 0; k < count; k++)
        {
            if (!int.TryParse(parts[k], out values[k])) return false;
        }
        return true;
    }

    private static bool IsBoardCell(int r, int c)
    {
        // Rows and columns 0 to 3, the same range the loops in ThunderRandomPosGenerator and
        // TEstBoard walk.
        return r >= 0 && r <= 3 && c >= 0 && c <= 3;
    }


    //thunder card local and remote
    IEnumerator ThunderCardHandlerLocal(string indexes)
    {

        // Called at the start and again after the last strike.
        TurnManager.Instance.PlayerMoveCompleteCallback();

        Debug.Log("ThunderCardHandlerLocal Called");

        // Parsed with int.Parse and no board checks, since the string comes from
        // ThunderRandomPosGenerator. j steps by 2 through the row/column pairs.
        string[] vals = indexes.Split('_');


        int j = 0;
        for (int i = 0; i < 3; i++)
        {
            Transform prop = ObjectManagerGPS.Instance.boardCell[int.Parse(vals[j])][int.Parse(vals[j + 1])];
            CellProperties cellProp = prop.GetComponent<CellProperties>();

            GameObject anim = Instantiate(thunderAnim, cellProp.transform.position, Quaternion.identity);
            AudioManager.Instance.SpecialCardSFX(1);
          
            // Only ordinary cards are removed; holes and bombed cells keep their state. If a cell
            // is struck twice, it is already empty on the second strike, so nothing more happens.
            if (cellProp.isOccupied && !cellProp.isHole && !cellProp.isBombAffected)
            {

                Destroy(cellProp.cur_Card.gameObject);
                cellProp.isOccupied = false;
                cellProp.cur_Card = null;


            }

            j += 2;


            // Each animation lives 2 s while strikes are 1 s apart, so consecutive animations
            // overlap and the three strikes take about 3 s.
            Destroy(anim, 2f);
            yield return new WaitForSeconds(1f);


        }

        TurnManager.Instance.PlayerMoveCompleteCallback();
    }
    IEnumerator ThunderCardHandlerRemote(string content)
    {
        int[] vals;
        // All six values must parse and all three pairs must lie on the board; otherwise the
        // coroutine ends without touching any cell.
        if (!TryParseValues(content, 6, out vals) || !IsBoardCell(vals[0], vals[1]) ||
            !IsBoardCell(vals[2], vals[3]) || !IsBoardCell(vals[4], vals[5]))
        {
            Debug.Log("ThunderCardHandlerRemote invalid content:::" + content);
            yield break;
        }


        int j = 0;
        for (int i = 0; i < 3; i++)
        {
            Transform prop = ObjectManagerGPS.Instance.boardCell[vals[j]][vals[j + 1]];
            CellProperties cellProp = prop.GetComponent<CellProperties>();

            GameObject anim = Instantiate(thunderAnim, cellProp.transform.position, Quaternion.identity);
            AudioManager.Instance.SpecialCardSFX(1);
            if (cellProp.isOccupied && !cellProp.isHole && !cellProp.isBombAffected)
            {

                Destroy(cellProp.cur_Card.gameObject);
                cellProp.isOccupied = false;
                cellProp.cur_Card = null;


            }


            j += 2;

            Destroy(anim, 2f);
            yield return new WaitForSeconds(1f);


        }

        // Set only after the third strike, so the key stays unchanged while strikes play.
        TurnManager.Instance.SetFinishedTurnKey(true);

    }

    // indiviual animations of box cards
    IEnumerator BoxCardAnimation(int index, int row, int col, bool IsLocal)
    {
        Debug.Log("BoxCardAnimation::index::" + index + "::row::" + row + "::col::" + col + ":::ISLOcal::" + IsLocal);
        // Fires before either branch, as soon as the box starts. The local branch calls it again
        // after the card lands.
        TurnManager.Instance.PlayerMoveCompleteCallback();
        if (!IsLocal)
        {

            // An existing card is destroyed at once, without the shrink used by bomb and hole. The
            // cell's flags are overwritten below.
            if (ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().isOccupied)
            {
                Destroy(ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.gameObject);
            }
            GameObject boxAnimObj = Instantiate(boxCardAnimRemote[index], ObjectManagerGPS.Instance.boardCell[row][col].position, Quaternion.identity);

            // Volume is lowered for the box sound and set back to 1 after the wait.
            AudioManager.Instance.audioSource.volume = 0.6f;
            AudioManager.Instance.SpecialCardSFX(2);
            // The ScaleAsPerScreen result becomes the target size: the box starts at zero scale
            // and grows to it over 1 s.
            Vector3 originScale = boxAnimObj.transform.ScaleAsPerScreen();
            boxAnimObj.transform.localScale = Vector3.zero;
            boxAnimObj.transform.DOScale(originScale, 1f);
            boxAnimObj.GetComponent<SkeletonAnimation>().timeScale = 1f;
            // After 1.833 s the box animation is hidden, not destroyed, and the card of the same
            // index takes its place.
            yield return new WaitForSeconds(1.833f);

            AudioManager.Instance.audioSource.volume = 1f;
            boxAnimObj.SetActive(false);
            GameObject opponentCard = Instantiate(objToSpawnRemote[index], ObjectManagerGPS.Instance.boardCell[row][col].position, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
            AudioManager.Instance.NormalCardSFX(index);


            opponentCard.GetComponent<SkeletonAnimation>().timeScale = 1f;
            ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().isOccupied = true;
            ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card = opponentCard.transform;


            // The match check runs only after the card is placed and the cell flags are set.
            ResultManager.Instance.CheckForMatch(ObjectManagerGPS.Instance.boardCell[row][col]);
            TurnManager.Instance.SetFinishedTurnKey(true);
        }
        else
        {
            if (ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().isOccupied)
            {
                Destroy(ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card.gameObject);
            }
            GameObject boxAnimObj = Instantiate(boxCardAnimLocal[index], ObjectManagerGPS.Instance.boardCell[row][col].position, Quaternion.identity);
            AudioManager.Instance.audioSource.volume = 0.6f;
            AudioManager.Instance.SpecialCardSFX(2);
            Vector3 originScale = boxAnimObj.transform.ScaleAsPerScreen();
            boxAnimObj.transform.localScale = Vector3.zero;
            boxAnimObj.transform.DOScale(originScale, 1f);
            boxAnimObj.GetComponent<SkeletonAnimation>().timeScale = 1f;
            yield return new WaitForSeconds(1.833f);
            AudioManager.Instance.audioSource.volume = 1f;
            boxAnimObj.SetActive(false);
            GameObject localCard = Instantiate(objToSpawnLocal[index], ObjectManagerGPS.Instance.boardCell[row][col].position, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
            AudioManager.Instance.NormalCardSFX(index);
            // On the local card prefab, the first child is hidden and the second shown. Only the
            // second is scaled in from zero over 0.5 s.
            localCard.transform.GetChild(0).gameObject.SetActive(false);
            localCard.transform.GetChild(1).gameObject.SetActive(true);
            Vector3 originScaleL = localCard.transform.GetChild(1).localScale;
            localCard.transform.GetChild(1).localScale = Vector3.zero;
            localCard.transform.GetChild(1).DOScale(originScaleL, 0.5f);
            ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().isOccupied = true;
            ObjectManagerGPS.Instance.boardCell[row][col].GetComponent<CellProperties>().cur_Card = localCard.transform;
            //check results
            ResultManager.Instance.CheckForMatch(ObjectManagerGPS.Instance.boardCell[row][col]);
            TurnManager.Instance.PlayerMoveCompleteCallback();
        }
    }

    //universal hole card animation logic
    void HoleCardAnimatiom(CellProperties cellProps, bool IsLocal)
    {
        // A bomb-affected cell gets no hole and keeps its flags, but the turn is still closed
        // below.
        if (!cellProps.isBombAffected)
        {


            if (!cellProps.isOccupied)
            {
                Debug.Log("holeCardAnimation if Part ::ISLocal::" + IsLocal);
                Instantiate(holeCardAnim, cellProps.transform.position, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
                AudioManager.Instance.SpecialCardSFX(3);
                cellProps.isOccupied = true;
                cellProps.isHole = true;
            }
            else
            {

                Debug.Log("holeCardAnimation else Part ::ISLocal::" + IsLocal);
                Transform temp = cellProps.cur_Card;
                // The card shrinks over 0.5 s and is destroyed when the tween ends; the hole
                // appears at once.
                temp.DOScale(Vector3.zero, 0.5f);
                Destroy(temp.gameObject, 0.5f);
                Instantiate(holeCardAnim, cellProps.transform.position, Quaternion.identity, ObjectManagerGPS.Instance.cardHolder);
                AudioManager.Instance.SpecialCardSFX(3);
                cellProps.isOccupied = true;
                cellProps.isHole = true;
                cellProps.cur_Card = null;


            }
        }
        // Runs whether or not the cell changed: remote plays set the finished-turn key, local
        // plays report completion.
        if (!IsLocal)
        {
            TurnManager.Instance.SetFinishedTurnKey(true);
        }
        else
        {
            TurnManager.Instance.PlayerMoveCompleteCallback();
        }


    }

    /// <summary>
    /// Picks three thunder targets and returns them as "r_c_" pairs joined into one string.
    /// </summary>
    string ThunderRandomPosGenerator()
    {
        List<KeyValuePair<int, int>> temp = new List<KeyValuePair<int, int>>();

        int boardCellCount = 0;
        string thunderIndex = String.Empty;
        for (int i = 0; i <= 3; i++)
        {
            for (int j = 0; j <= 3; j++)
            {
                // Counts blocked cells, meaning holes or bombed cells, out of the 16.
                if (ObjectManagerGPS.Instance.boardCell[i][j].GetComponent<CellProperties>().isHole || ObjectManagerGPS.Instance.boardCell[i][j].GetComponent<CellProperties>().isBombAffected)
                {
                    boardCellCount += 1;
                }
            }
        }

        // With at most 8 blocked cells, at least 8 remain free, so the retry loop below always
        // finds three distinct free cells. With more blocked cells, positions are drawn unchecked
        // and may repeat or land on blocked cells, which the strike handlers then leave unchanged.
        if (boardCellCount <= 8)
        {
            for (int i = 0; i < 3; i++)// this will give three randon numbers and 3 random positions
            {
                bool isAdded = false;
                while (!isAdded)
                {
                    int randRow = UnityEngine.Random.Range(0, 4);
                    int randCol = UnityEngine.Random.Range(0, 4);

                    // The free-cell checks plus the temp list keep the three picks distinct and
                    // unblocked. Contains compares each pair by both row and column.
                    if (!ObjectManagerGPS.Instance.boardCell[randRow][randCol].GetComponent<CellProperties>().isBombAffected &&
                                                     !ObjectManagerGPS.Instance.boardCell[randRow][randCol].GetComponent<CellProperties>().isHole && !temp.Contains(new KeyValuePair<int, int>(randRow, randCol)))
                    {
                        // For example, row 1, column 2 appends "1_2_", so three picks end with a
                        // trailing underscore that TryParseValues ignores.
                        thunderIndex += randRow + "_" + randCol + "_";

                        temp.Add(new KeyValuePair<int, int>(randRow, randCol));

                        isAdded = true;

                    }


                }
            }
        }
        else
        {
            //when most cells are blocked get random thunder positions

            for (int i = 0; i < 3; i++)
            {
                int randRow = UnityEngine.Random.Range(0, 4);
                int randCol = UnityEngine.Random.Range(0, 4);

                thunderIndex += randRow + "_" + randCol + "_";
            }
        }
        return thunderIndex;
    }
    /// <summary>
    /// Counts the same blocked cells as ThunderRandomPosGenerator and logs the total, without
    /// changing the board.
    /// </summary>
    public void TEstBoard()
    {
        int boardCellCount = 0;

        for (int i = 0; i <= 3; i++)
        {
            for (int j = 0; j <= 3; j++)
            {
                if (ObjectManagerGPS.Instance.boardCell[i][j].GetComponent<CellProperties>().isBombAffected || ObjectManagerGPS.Instance.boardCell[i][j].GetComponent<CellProperties>().isHole)
                {
                    boardCellCount += 1;
                }
            }
        }
        Debug.Log("HoleCount>>>" + boardCellCount);
    }
    void OnDestroy()
    {
        print("Script was destroyed");
        // Removes the handler added in Awake, so events no longer reach a destroyed component.
        PhotonNetwork.OnEventCall -= this.OnEvent;

    }
}
