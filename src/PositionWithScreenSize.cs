/*
 * Runs once on Awake and stretches the local x position by how much wider the screen is than the
 * 480 by 854 reference.
 */
using UnityEngine;

public class PositionWithScreenSize : MonoBehaviour {

    public float refScreenRatio;
    public float screenRatio;
    public float refScreenHeight = 854f;
    public float refScreenWidth = 480f;

    void Awake () {
        refScreenRatio = refScreenWidth / refScreenHeight;

        screenRatio = (float)Screen.width / (float)Screen.height;

        Vector3 dimension =transform.localPosition;

        // On a 768 by 1024 screen the factor is 0.75 / 0.5621, about 1.334, so x = 100 becomes
        // about 133.4.
        dimension.x = dimension.x * (screenRatio / refScreenRatio);

        transform.localPosition = dimension;




    }
}
