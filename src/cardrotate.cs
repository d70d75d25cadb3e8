/*
 * Each frame, sets the x scale to the x scale taken in Awake times the screen's width-to-height
 * ratio over the reference 480 by 854 ratio; a 1080 by 1920 screen gives about 1.001 times the
 * base.
 */
using UnityEngine;

public class cardrotate : MonoBehaviour
{
    public float refScreenHeight = 854f;
    public float refScreenWidth = 480f;
    public float refScreenRatio = 0.56f;
    public float screenRatio = 0.56f;

    float baseScaleX;

    void Awake()
    {
        baseScaleX = transform.localScale.x;
    }

    void Update()
    {
        refScreenRatio = refScreenWidth / refScreenHeight;
        screenRatio = (float)Screen.width / (float)Screen.height;
        Vector3 scale = transform.localScale;
        scale.x = baseScaleX * (screenRatio / refScreenRatio);
        transform.localScale = scale;
    }
}
