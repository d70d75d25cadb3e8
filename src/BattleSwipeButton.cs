/*
 * A mouse press asks SwipeManager for the battle screen, unless settings are open, a swipe is
 * running, or battle is already shown.
 */
using UnityEngine;
using Spine.Unity;

public class BattleSwipeButton : MonoBehaviour {
	
	private void OnMouseDown()
	{
		if (!ObjectManager.Instance.settingMenu.activeInHierarchy && !SwipeManager.Instance.isProcessing && SwipeManager.Instance.currentScreen != SwipeManager.UScreen.BattleScreen) {
			SwipeManager.Instance.SwipeHandler (SwipeManager.UScreen.BattleScreen);
		}
	}
}
