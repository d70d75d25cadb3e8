/*
 * Lets the player drag a panel strip sideways and then snaps it to one of three anchors. A press
 * records the start position, and each drag step nudges the panel within the anchor range. When
 * the drag ends, the sign of the final shift picks the neighbouring screen. isProcessing blocks
 * all three handlers from the end of a drag until the snap coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class SwipeButtonAnimation : MonoBehaviour ,IDragHandler , IEndDragHandler , IPointerDownHandler {

	public enum UScreen{
		ShopScreen , BattleScreen , FBBattleScreen
	}

	public UScreen currentScreen = UScreen.BattleScreen;

	public RectTransform PanelHolder;
	public Text text;
	public Vector3 mouseDownPos;
	public float maxX; // right most
	public float minX; //left most
	public float setPosSpeed = 10f; //This decides how fast the panel should move during drag
	public float animTime;
	public RectTransform[] panelAnchorPos; // 0 = FB battle screen , 1 = battle screen , 2 = shop
	public bool isProcessing;

	// Use this for initialization
	void Start () {
		// The strip's travel is bounded by the FB battle anchor on one side and the shop anchor on
		// the other.
		minX = panelAnchorPos [0].transform.position.x;
		maxX = panelAnchorPos [2].transform.position.x;
	}
	public void OnPointerDown (PointerEventData data)
	{
		if (!isProcessing) {
			mouseDownPos = PanelHolder.transform.position;
		}
	}

	public void OnDrag (PointerEventData data)
	{
		if (!isProcessing) {
			Vector3 pos = PanelHolder.transform.position;
			// Movement follows the mouse axis, not the pointer position: a Mouse X of 3 with
			// setPosSpeed 10 shifts the panel 0.3 units before clamping.
			pos.x = Mathf.Clamp (pos.x + Input.GetAxis ("Mouse X") / setPosSpeed, minX, maxX);
			PanelHolder.transform.position = pos;
		}
	}

	public void OnEndDrag (PointerEventData data)
	{
		if (!isProcessing) {
			float swipeOffset = PanelHolder.position.x - mouseDownPos.x;
			isProcessing = true;
			ChangeTheScreen (currentScreen, swipeOffset);
		}
	}

	/// <summary>
	/// A positive offset steps toward the shop anchor and a negative one toward the FB battle
	/// anchor. A zero offset, or a step past either end, just releases the lock.
	/// </summary>
	private void ChangeTheScreen (UScreen cur_Screen, float swipeOffset) {
		switch (cur_Screen) {
		case UScreen.ShopScreen:
			{
				if (swipeOffset > 0) {
					isProcessing=false;
				} else if (swipeOffset < 0) {
					StartCoroutine (MovetheScreen (1));
					currentScreen = UScreen.BattleScreen;
				} else {
					isProcessing=false;
				}
				break;
			}

		case UScreen.BattleScreen:
			{
				if (swipeOffset > 0) {
					StartCoroutine (MovetheScreen (2));
					currentScreen = UScreen.ShopScreen;
				} else if (swipeOffset < 0) {
					StartCoroutine (MovetheScreen (0));
					currentScreen = UScreen.FBBattleScreen;
				}
				else {
					isProcessing=false;
				}
				break;
			}
		case UScreen.FBBattleScreen:
			{
				if (swipeOffset > 0) {
					StartCoroutine (MovetheScreen (1));
					currentScreen = UScreen.BattleScreen;
				} else if (swipeOffset < 0) {
					isProcessing=false;
				} else {
					isProcessing=false;
				}
				break;
			}
		default:
			isProcessing=false;
			break;
		}
	}

	private IEnumerator MovetheScreen (int index) {
		PanelHolder.transform.DOMove (panelAnchorPos[index].transform.position , animTime);
		// The lock clears after a fixed 0.5 s, whatever animTime is.
		yield return new WaitForSeconds (0.5f);
		isProcessing=false;
	}
}
