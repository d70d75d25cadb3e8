/*
 * Keeps sound effects in step with the saved "Sound" preference (1 on, 0 off): enabling applies
 * the stored value and clicking flips it. Both AudioManager sources are muted or unmuted together
 * with the IsSound flag. Sprite 0 shows on and sprite 1 shows off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundStatusButton : MonoBehaviour {

	private void OnEnable()
	{
		if (PlayerPrefs.HasKey ("Sound")) {
			if (PlayerPrefs.GetInt ("Sound") == 1) {
				AudioManager.Instance.IsSound = true;
				AudioManager.Instance.audioSource.mute = false;
				AudioManager.Instance.audioSourceSecondary.mute = false;
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [0];
			} else {
				AudioManager.Instance.IsSound = false;
				AudioManager.Instance.audioSource.mute = true;
				AudioManager.Instance.audioSourceSecondary.mute = true;
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [1];
			}
		} else {
			// With no saved key the default is on: sprite 0 is shown and 1 is stored, while
			// IsSound and both mute flags are left as they were.
			gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [0];
			PlayerPrefs.SetInt ("Sound", 1);
		}
	}

	public void OnClickSoundButton()
	{
		// Clicks are ignored while the key is absent.
		if (PlayerPrefs.HasKey ("Sound")) {
			if (PlayerPrefs.GetInt ("Sound") == 1) { 
				AudioManager.Instance.IsSound = false;
				AudioManager.Instance.audioSource.mute = true;
				AudioManager.Instance.audioSourceSecondary.mute = true;
				PlayerPrefs.SetInt ("Sound", 0);
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [1];
			} else {
				AudioManager.Instance.IsSound = true;
				AudioManager.Instance.audioSource.mute = false;
				AudioManager.Instance.audioSourceSecondary.mute = false;
				PlayerPrefs.SetInt ("Sound", 1);
				gameObject.GetComponent<Image> ().sprite = ObjectManager.Instance.OnOffSprite [0];
			}
		}
	}
}
