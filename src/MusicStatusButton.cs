/*
 * Keeps the music mute state, the button sprite and the saved "Music" preference (1 on, 0 off) in
 * step: enabling applies the stored value and clicking flips it. Sprite 0 means on and sprite 1
 * means off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicStatusButton : MonoBehaviour {

	private void OnEnable()
	{
		if (PlayerPrefs.HasKey ("Music")) {
			if (PlayerPrefs.GetInt ("Music") == 1) {
				AudioManager.Instance.audioSourceMusic.mute = false;
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [0];
			} else {
				AudioManager.Instance.audioSourceMusic.mute = true;
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [1];
			}
		} else {
			// With no saved key the default is on: sprite 0 is shown and 1 is stored, but the mute
			// flag is left as it was.
			gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [0];
			PlayerPrefs.SetInt ("Music", 1);
		}
	}

	public void OnClickMusicButton()
	{
		// Clicks are ignored while the key is absent.
		if (PlayerPrefs.HasKey ("Music")) {
			if (PlayerPrefs.GetInt ("Music") == 1) { 
				AudioManager.Instance.audioSourceMusic.mute = true;
				PlayerPrefs.SetInt ("Music", 0);
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [1];
			} else {
				AudioManager.Instance.audioSourceMusic.mute = false;
				PlayerPrefs.SetInt ("Music", 1);
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [0];
			}
		}
	}
}
