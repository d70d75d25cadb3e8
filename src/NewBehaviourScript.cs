/*
 * Pulses the object's scale to (scaleX, scaleY, 1) and back to one, each leg taking duration
 * seconds, repeating endlessly from whenever the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NewBehaviourScript : MonoBehaviour
{
    public float scaleX;
    public float scaleY;
    public float duration;

    void OnEnable()
    {
        StartCoroutine(Anim());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator Anim()
    {
        Vector3 temp = new Vector3(scaleX, scaleY, 1);
        this.gameObject.transform.DOScale(temp, duration);
        // Waits for the tween to finish before scaling back.
        yield return new WaitForSeconds(duration);
        this.gameObject.transform.DOScale(Vector3.one, duration);
        yield return new WaitForSeconds(duration);
        StartCoroutine(Anim());

    }

}
