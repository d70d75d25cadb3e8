/*
 * Handles dragging a special card and using it on a board cell. As with normal cards, the triggers
 * set curTarget and highlight the cell, and a release with no target snaps the card back to
 * originPos. Here an occupied cell can also be a target if it is neither bomb-affected nor a hole.
 * A thunder card targets any cell it touches and keeps that target after leaving it. On a hit the
 * card passes its name and cell to RaiseEventCheck, asks for a replacement at its old slot, hides
 * itself and is destroyed two seconds later.
 */
using UnityEngine;
using Spine.Unity;

public class CardInteractionSpecial : MonoBehaviour
{
    public Vector3 originPos;
    public Transform curTarget;
    public SkeletonAnimation skeletonAnimation;
    void Awake()
    {

    }

    void Start()
    {
        originPos = transform.position;

        // The Spine animation sits on this object itself, not on a child as with normal cards.
        skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();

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
    }

    private void OnMouseUp()
    {
        if (gameObject.GetComponent<BoxCollider2D>().enabled)
        {
            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = ObjectManagerGPS.card_release;
            if (curTarget != null)
            {
                Transform point = curTarget;
                Debug.Log(point.name);
                transform.position = point.position;
                // No cell state is changed here; the effect is left to the handler, which receives
                // the card name and the cell.
                RaiseEventCheck.Instance.SpecialCardHandlerLocal(gameObject.GetComponent<CardProperties>().cardName, point);
                
                StartCoroutine(GameplayManager.Instance.SpawnCardOnEmptySpace(originPos));
                //Spawn card in original point
                gameObject.GetComponent<BoxCollider2D>().enabled = false;
                // Turning off the collider and the renderer together stops the card from being
                // grabbed or seen during the two seconds before it is destroyed.
                gameObject.GetComponent<MeshRenderer>().enabled =false;
                // destroy that gameobject
                gameObject.transform.SetParent(ObjectManagerGPS.Instance.cardHolder);
                Destroy(gameObject,2f);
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
       
        if (!col.gameObject.GetComponent<CellProperties>().isOccupied)
        {
            col.gameObject.GetComponentInChildren<SpriteRenderer>().enabled = true;
            curTarget = col.transform;
            Debug.Log("not Occipied "+col.gameObject.name);
        }
        else if (!col.GetComponent<CellProperties>().isBombAffected &&!col.GetComponent<CellProperties>().isHole)
        {
            col.gameObject.GetComponentInChildren<SpriteRenderer>().enabled = true;
            curTarget = col.transform;
            Debug.Log("bomb card::" + gameObject.name+ col.name);
        }

        // This runs after the cell tests, so a thunder card retargets to every collider it enters,
        // whether occupied, bombed or a hole.
        if(gameObject.GetComponent<CardProperties>().cardName ==CardName.thunder)
        {
            curTarget = col.transform;
        }
          
        
         
    }

    void OnTriggerExit2D(Collider2D col)
     
    {
        Debug.Log("col exited :" + col.name);
        col.gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;
        // A thunder card keeps its last target after leaving it, so a release still applies the
        // card there.
        if (col.transform == curTarget && gameObject.GetComponent<CardProperties>().cardName != CardName.thunder)
        {
            curTarget = null;
        }
    }
}
