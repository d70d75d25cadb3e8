/*
 * Runs once on Awake and multiplies local scale x by the screen aspect over 480/854, so screens
 * narrower than the reference shrink it.
 */
using UnityEngine;

public class ScaleWithScreenSize : MonoBehaviour
{

    public float refScreenRatio;
    public float screenRatio;
    public float refScreenHeight = 854f;
    public float refScreenWidth = 480f;

    void Awake()
    {
        refScreenRatio = refScreenWidth / refScreenHeight;

        screenRatio = (float)Screen.width / (float)Screen.height;

        Vector3 scale = transform.localScale;

        scale.x = scale.x * (screenRatio / refScreenRatio);

        transform.localScale = scale;




    }
}
