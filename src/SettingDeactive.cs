/*
 * A pointer press on this object closes an open settings menu and its overlay and shows the screen
 * holder again; otherwise it does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SettingDeactive : MonoBehaviour , IPointerDownHandler{

	public void OnPointerDown(PointerEventData data)
	{
		if (ObjectManager.Instance.settingMenu.activeInHierarchy) {
			ObjectManager.Instance.ScreenHolder.gameObject.SetActive(true);
			ObjectManager.Instance.settingMenu.SetActive (false);
			ObjectManager.Instance.settingMenuDeActivate.SetActive (false);
			Debug.Log ("this Called "+gameObject.name);
		}
	}
}
