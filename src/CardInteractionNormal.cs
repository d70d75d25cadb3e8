/*
 * Lets the player drag a normal card onto a free board cell and commits the placement on release.
 * The trigger callbacks keep the free cell under the card in curTarget and light that cell's
 * highlight sprite, while the drag moves the card with the mouse. Release snaps the card back to
 * originPos, or, if there is a target, fixes the card in the cell. It then marks the cell
 * occupied, plays the card's sound, reports the move, checks for a match and asks for a
 * replacement at the old slot. Turning off the collider afterwards keeps the card from being
 * dragged again.
 */
using Spine.Unity;
using UnityEngine;

public class CardInteractionNormal : MonoBehaviour
{
    public Vector3 originPos;
    public Transform curTarget;
    public GameObject animObject;
    public GameObject shadowObject;
    public SkeletonAnimation skeletonAnimation;

     void Awake()
    {
        // Child 0 must carry the Spine animation and child 1 the shadow, so the order of the
        // prefab's children matters.
        animObject = transform.GetChild(0).gameObject;
        shadowObject = transform.GetChild(1).gameObject;
        skeletonAnimation = animObject.GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        // This spawn slot is where a missed drop snaps back to and where the spawner is told to
        // refill.
        originPos = transform.position;
    }

    private void OnMouseDown()
    {
        skeletonAnimation.AnimationName = ObjectManagerGPS.card_selected;
    }

    private void OnMouseDrag()
    {
        if (gameObject.GetComponent<BoxCollider2D>().enabled)
        {
            Vector3 curScreenPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            curScreenPoint.z = -2f;
            transform.position = curScreenPoint;

            skeletonAnimation.loop = true;
            skeletonAnimation.AnimationName = ObjectManagerGPS.card_selected_idle;

        }
        else
        {
            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = ObjectManagerGPS.card_release;
            curTarget = null;
            transform.position = originPos;
        }
    }

    private void OnMouseUp()
    {
        Debug.Log("OnMouseUpCalled");
        if (gameObject.GetComponent<BoxCollider2D>().enabled)
        {
            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = ObjectManagerGPS.card_release;
            if (curTarget != null)
            {
                Debug.Log(curTarget.name);
                Transform point = curTarget;
                point.GetComponentInChildren<SpriteRenderer>().enabled = false;
                shadowObject.SetActive(true);
                // The int value of cardValue picks the clip in NormalCardSFX, so only values 0 to
                // 3 make a sound.
                AudioManager.Instance.NormalCardSFX((int)gameObject.GetComponent<CardProperties>().cardValue);
                animObject.SetActive(false);
               
                gameObject.transform.position = point.position;
                gameObject.transform.SetParent(ObjectManagerGPS.Instance.cardHolder);
                // The cell is given this card and marked occupied before the event and the match
                // check run, so both see the card in place.
                point.GetComponent<CellProperties>().cur_Card = transform;
                point.GetComponent<CellProperties>().isOccupied = true;
                RaiseEventCheck.Instance.CardSelectionHandler(gameObject.GetComponent<CardProperties>().cardType, gameObject.GetComponent<CardProperties>().cardValue, curTarget);
                ResultManager.Instance.CheckForMatch(point);
                StartCoroutine(GameplayManager.Instance.SpawnCardOnEmptySpace(originPos));
                //Spawn card in original point
                gameObject.GetComponent<BoxCollider2D>().enabled = false;
            }
            else
            {
                Debug.Log("else part called where null");
                transform.position = originPos;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {

        // Every collider entered must carry CellProperties. Only free cells become targets;
        // entering an occupied cell keeps the previous target.
        if (!col.gameObject.GetComponent<CellProperties>().isOccupied)
        {
            col.gameObject.GetComponentInChildren<SpriteRenderer>().enabled = true;
            curTarget = col.transform;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // Leaving any cell hides its highlight, but the target is cleared only if it was that
        // cell, so when cells overlap the latest one entered stays.
        col.gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;
        if (col.transform == curTarget)
        {
            curTarget = null;
        }
    }
}
