/*
 * Gives a UI button press feedback: pointer down tweens its scale to (scaleX, scaleY) over
 * animTime, and release or leaving the button tweens it back to 1. Only release plays the click
 * sound, through AudioManager's shared main source, so AudioManager.Instance must already be set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{


    public float scaleX;
    public float scaleY;

    public float animTime;


    Button b;

    // Start is called before the first frame update
    void Start()
    {
        b = GetComponent<Button>();
    }
    public void OnPointerDown(PointerEventData data)
    {
        Vector3 pressedScale = new Vector3(scaleX, scaleY, 1f);
        b.gameObject.transform.DOScale(pressedScale, animTime);
    }

    public void OnPointerUp(PointerEventData data)
    {
        b.gameObject.transform.DOScale(Vector3.one, animTime);
        AudioManager.Instance.audioSource.clip = AudioManager.Instance.ButtonSFX;
        AudioManager.Instance.audioSource.Play();
        Debug.Log("called this");

    }

    public void OnPointerExit(PointerEventData data)
    {
        b.gameObject.transform.DOScale(Vector3.one, animTime);
    }
}
