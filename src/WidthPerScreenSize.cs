/*
 * Scales this object's x scale and x position once in Awake by how much wider the screen's aspect
 * is than the 480x854 reference.
 */
using UnityEngine;

public class WidthPerScreenSize : MonoBehaviour
{
    public float refScreenRatio;
    public float screenRatio;
    public float refScreenHeight=854f;
    public float refScreenWidth=480f;

    void Awake()
    {
        refScreenRatio=refScreenWidth/refScreenHeight;
        screenRatio=(float)Screen.width/(float)Screen.height;
        
        Vector3 localScale=transform.localScale;
        // E.g. a square screen gives 1.0/0.562 ≈ 1.78, so an x scale of 1 becomes about 1.78.
        localScale.x=(localScale.x*(screenRatio/refScreenRatio));
        transform.localScale=localScale;

        Vector3 localPosition=transform.localPosition;
        localPosition.x=(localPosition.x*(screenRatio/refScreenRatio));
        transform.localPosition=localPosition;

    }
}
