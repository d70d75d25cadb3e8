/*
 * Runs the animated switch between the shop, battle and FB battle panels for the swipe buttons.
 * SwipeHandler records the target and raises isProcessing, which callers check so they ignore new
 * requests. It then starts the one coroutine that matches the current-to-target pair. Each
 * coroutine sets the Spine swipe animation, tweens the outgoing panel aside and the incoming one
 * to BattleTransform, and waits 0.5 s. It then records the new currentScreen and hands off to
 * ChangePos, which lowers the flag and later realigns three buttons.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class SwipeManager : MonoBehaviour {

	public enum UScreen{
		ShopScreen , BattleScreen , FBBattleScreen
	}
	/// <summary>
	/// Updated only by the transition coroutines after their wait, not when a request arrives.
	/// </summary>
	public UScreen currentScreen = UScreen.BattleScreen;
	public static SwipeManager Instance;


	public float AnimTime;
	public GameObject temp;
	public SkeletonAnimation swipeAnimation;
	public RectTransform[] panelAnchorPos;
	public bool isProcessing;
	public UScreen desiredScreen;

	void Awake()
	{
		Debug.Log ("called ");
		// The static reference is null until this runs, and a later instance overwrites it.
		Instance = this;
	}

	/// <summary>
	/// isProcessing is set even when the screen asked for equals currentScreen; then no coroutine
	/// runs and the flag stays true.
	/// </summary>
	public void SwipeHandler(UScreen screen)
	{
		desiredScreen = screen;
		isProcessing = true;
		// The checks are not chained with else, yet each call starts at most one coroutine. Each
		// coroutine changes currentScreen only after its first yield, so the later checks still
		// see the old screen.
		if (desiredScreen == UScreen.ShopScreen) {
			if (currentScreen == UScreen.BattleScreen) {
				Debug.Log ("1");
				StartCoroutine (BattleToShop ());
			}
			if (currentScreen == UScreen.FBBattleScreen) {
				Debug.Log ("2");
				StartCoroutine (FBBattleToShop ());
			}
		}
		if (desiredScreen == UScreen.BattleScreen) {
			if (currentScreen == UScreen.FBBattleScreen) {
				Debug.Log ("3");
				StartCoroutine (FBBattleToBattle ());
			}
			if (currentScreen == UScreen.ShopScreen) {
				Debug.Log ("4");
				StartCoroutine (ShopToBattle ());
			}
		}
		if (desiredScreen == UScreen.FBBattleScreen) {
			if (currentScreen == UScreen.BattleScreen) {
				Debug.Log ("5");
				StartCoroutine (BattleToFBBattle ());
			}
			if (currentScreen == UScreen.ShopScreen) {
				Debug.Log ("6");
				StartCoroutine (ShopToFBBattle ());
			}
		}
	}

	private IEnumerator BattleToShop()
	{
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.BattleToShop;
		// Every incoming panel ends at BattleTransform; here the battle panel leaves toward
		// FBBattleTransform.
		ObjectManager.Instance.BattlePanel.transform.DOMove (ObjectManager.Instance.FBBattleTransform.transform.position, AnimTime);
		if(!ObjectManager.Instance.ShopPanel.activeInHierarchy)
			ObjectManager.Instance.ShopPanel.SetActive (true);
		// The shop panel is not placed first: it slides in from where its last tween left it,
		// which ShopToBattle and ShopToFBBattle set to ShopTransform.
		ObjectManager.Instance.ShopPanel.transform.DOMove (ObjectManager.Instance.BattleTransform.transform.position, AnimTime);
		// The wait is a fixed 0.5 s, so if AnimTime is longer, currentScreen changes before the
		// tweens end.
		yield return new WaitForSeconds (0.5f);
		currentScreen = UScreen.ShopScreen;
		StartCoroutine (ChangePos ());
	}
	private IEnumerator FBBattleToShop()
	{
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.FbBattleTOBattle;
		ObjectManager.Instance.FBBattlePanel.transform.DOMove (ObjectManager.Instance.FBBattleTransform.transform.position, AnimTime);
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.BattleToShop;
		if(!ObjectManager.Instance.ShopPanel.activeInHierarchy)
			ObjectManager.Instance.ShopPanel.SetActive (true);
		ObjectManager.Instance.ShopPanel.transform.DOMove (ObjectManager.Instance.BattleTransform.transform.position, AnimTime);
		yield return new WaitForSeconds (0.5f);
		currentScreen = UScreen.ShopScreen;
		StartCoroutine (ChangePos ());
	}	
	private IEnumerator FBBattleToBattle()
	{
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.FbBattleTOBattle;
		ObjectManager.Instance.FBBattlePanel.transform.DOMove (ObjectManager.Instance.FBBattleTransform.transform.position, AnimTime);
		// The battle panel jumps to the shop side first, so it slides in from there rather than
		// from where it was left.
		ObjectManager.Instance.BattlePanel.transform.position = ObjectManager.Instance.ShopTransform.transform.position;
		if(!ObjectManager.Instance.BattlePanel.activeInHierarchy)
			ObjectManager.Instance.BattlePanel.SetActive (true);
		ObjectManager.Instance.BattlePanel.transform.DOMove (ObjectManager.Instance.BattleTransform.transform.position, AnimTime);
		yield return new WaitForSeconds (0.5f);
		currentScreen = UScreen.BattleScreen;
		StartCoroutine (ChangePos ());
	}	
	private IEnumerator ShopToBattle()
	{		
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.ShopToBattle;
		ObjectManager.Instance.ShopPanel.transform.DOMove (ObjectManager.Instance.ShopTransform.transform.position, AnimTime);
		// Here the battle panel starts on the FB battle side, opposite the shop it replaces.
		ObjectManager.Instance.BattlePanel.transform.position = ObjectManager.Instance.FBBattleTransform.transform.position;
		if(!ObjectManager.Instance.BattlePanel.activeInHierarchy)
			ObjectManager.Instance.BattlePanel.SetActive (true);
		ObjectManager.Instance.BattlePanel.transform.DOMove (ObjectManager.Instance.BattleTransform.transform.position, AnimTime);
		yield return new WaitForSeconds (0.5f);
		currentScreen = UScreen.BattleScreen;
		StartCoroutine (ChangePos ());
	}	
	private IEnumerator BattleToFBBattle()
	{
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.BattleToFBBattle;
		ObjectManager.Instance.BattlePanel.transform.DOMove (ObjectManager.Instance.ShopTransform.transform.position, AnimTime);
		// The FB battle panel starts at its own anchor before moving to BattleTransform.
		ObjectManager.Instance.FBBattlePanel.transform.position = ObjectManager.Instance.FBBattleTransform.transform.position;
		if(!ObjectManager.Instance.FBBattlePanel.activeInHierarchy)
			ObjectManager.Instance.FBBattlePanel.SetActive (true);
		ObjectManager.Instance.FBBattlePanel.transform.DOMove (ObjectManager.Instance.BattleTransform.transform.position, AnimTime);
		yield return new WaitForSeconds (0.5f);
		currentScreen = UScreen.FBBattleScreen;
		StartCoroutine (ChangePos ());
	}	
	private IEnumerator ShopToFBBattle()
	{
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.ShopToBattle;
		ObjectManager.Instance.ShopPanel.transform.DOMove (ObjectManager.Instance.ShopTransform.transform.position, AnimTime);
		ObjectManager.Instance.SwipeButton.GetComponent<SkeletonAnimation> ().AnimationName=ObjectManager.BattleToFBBattle;
		// The FB battle panel is not placed first; FBBattleToBattle and FBBattleToShop last moved
		// it to FBBattleTransform.
		if(!ObjectManager.Instance.FBBattlePanel.activeInHierarchy)
			ObjectManager.Instance.FBBattlePanel.SetActive (true);
		ObjectManager.Instance.FBBattlePanel.transform.DOMove (ObjectManager.Instance.BattleTransform.transform.position, AnimTime);
		yield return new WaitForSeconds (0.5f);
		currentScreen = UScreen.FBBattleScreen;
		StartCoroutine (ChangePos ());
	}
	public IEnumerator ChangePos()
	{
		// The flag drops before the delay, so a new swipe can begin while the 0.33 s realignment
		// wait is still pending.
		isProcessing = false;
		yield return new WaitForSeconds (0.33f);
		// The count of three is fixed, so Tempbuttn and tempCheck each need at least three entries
		// or the indexing fails.
		for (int i = 0; i < 3; i++) {
			ObjectManager.Instance.Tempbuttn [i].position = ObjectManager.Instance.tempCheck [i].position;
		}


	}

}
