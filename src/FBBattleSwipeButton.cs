/*
 * A mouse press asks SwipeManager for the FB battle screen, unless settings are open, a swipe is
 * running, or that screen is already shown.
 */
using UnityEngine;
using Spine.Unity;

public class FBBattleSwipeButton : MonoBehaviour {
	private void OnMouseDown()
	{
		if (!ObjectManager.Instance.settingMenu.activeInHierarchy && !SwipeManager.Instance.isProcessing && SwipeManager.Instance.currentScreen != SwipeManager.UScreen.FBBattleScreen) {
			SwipeManager.Instance.SwipeHandler (SwipeManager.UScreen.FBBattleScreen);
		}
	}
}
