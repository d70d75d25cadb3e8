using UnityEngine;
using Spine.Unity;

public class BattleSwipeButton : MonoBehaviour {
	
	private void OnMouseDown()
	{
		// Ignored while settings is open, while a swipe is running or when already on the battle
		// screen.
		if (!ObjectManager.Instance.settingMenu.activeInHierarchy && !tempcheck.Instance.isProcessing && tempcheck.Instance.currentScreen != tempcheck.UScreen.BattleScreen) {
			tempcheck.Instance.SwipeHandler (tempcheck.UScreen.BattleScreen);
		}
	}
}
