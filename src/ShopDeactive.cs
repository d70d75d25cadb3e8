/*
 * A pointer press on this object hides the shop menu if it is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopDeactive : MonoBehaviour , IPointerDownHandler{

	public void OnPointerDown(PointerEventData data)
	{
		if (ObjectManager.Instance.shopMenu.activeInHierarchy) {
			ObjectManager.Instance.shopMenu.SetActive(false);
		}
	}
}
