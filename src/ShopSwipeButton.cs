using UnityEngine;
using Spine.Unity;

public class ShopSwipeButton : MonoBehaviour {
	private void OnMouseDown()
	{
		// Ignored while settings is open, while a swipe is running or when already on the shop
		// screen.
		if (!ObjectManager.Instance.settingMenu.activeInHierarchy && !tempcheck.Instance.isProcessing && tempcheck.Instance.currentScreen != tempcheck.UScreen.ShopScreen) {
			tempcheck.Instance.SwipeHandler (tempcheck.UScreen.ShopScreen);
		}
	}
}
