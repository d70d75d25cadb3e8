/*
 * A mouse press asks SwipeManager for the shop screen, unless settings are open, a swipe is
 * running, or the shop is already shown.
 */
using UnityEngine;
using Spine.Unity;

public class ShopSwipeButton : MonoBehaviour {
	private void OnMouseDown()
	{
		if (!ObjectManager.Instance.settingMenu.activeInHierarchy && !SwipeManager.Instance.isProcessing && SwipeManager.Instance.currentScreen != SwipeManager.UScreen.ShopScreen) {
			SwipeManager.Instance.SwipeHandler (SwipeManager.UScreen.ShopScreen);
		}
	}
}
