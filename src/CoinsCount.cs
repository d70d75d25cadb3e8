/*
 * Each time the object is enabled, its child Text label shows GPGDemo's current coin value, which
 * is logged twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsCount : MonoBehaviour {

	private void OnEnable()
	{
		Text buttonlabel = GetComponentInChildren<Text>();
		Debug.Log ("coins Value >>>>CoinsCount>>>" + GPGDemo.Instance.coinsValue);
		buttonlabel.text=string.Empty+GPGDemo.Instance.coinsValue;
		Debug.Log ("coinsCount enable Method :::" + GPGDemo.Instance.coinsValue);
	}

}
