/*
 * On enable, shows FBStatusSprite 1 and requests the friend list when the saved "facebook" value
 * is "active"; otherwise it shows sprite 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBStatusButton : MonoBehaviour {

	private void OnEnable()
	{
		if (PlayerPrefs.HasKey ("facebook")) {
			if (PlayerPrefs.GetString ("facebook") == "active") {
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.FBStatusSprite [1];
				FacebookManager.Instance.getFriendList ();
			} else {
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.FBStatusSprite [0];
			}
		} else {
			// A missing key counts as inactive.
			gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.FBStatusSprite [0];
		}
	}
}
