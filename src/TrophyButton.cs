/*
 * Each time the object is enabled, its child Text label shows GPGDemo's current trophy value,
 * which is also logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyButton : MonoBehaviour {

	private void OnEnable()
	{
		Text buttonlabel = GetComponentInChildren<Text>();
		buttonlabel.text=string.Empty+GPGDemo.Instance.trophyValue;
		Debug.Log ("TrophyValue::::" + GPGDemo.Instance.trophyValue);
	}
}
