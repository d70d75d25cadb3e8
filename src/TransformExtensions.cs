/*
 * Extension helpers that compute, without applying, a transform's local scale or position with x
 * multiplied by the screen aspect over the 480/854 reference; callers must assign the result
 * themselves.
 */
using UnityEngine;
public static  class TransformExtensions {

    /// <summary>
    /// Shared by all calls, so changing them changes every later result.
    /// </summary>
    public static float refScreenHeight = 854f;
    public static float refScreenWidth = 480f;
    public static Vector3 ScaleAsPerScreen(this Transform transform)
    {

        float refScreenRatio = refScreenWidth / refScreenHeight;

        float screenRatio = (float)Screen.width / (float)Screen.height;

        Vector3 scale = transform.localScale;

        scale.x = scale.x * (screenRatio / refScreenRatio);

        return scale;

    }

    public static Vector3 PositionAsPerScreen(this Transform transform)
    {

        float refScreenRatio = refScreenWidth / refScreenHeight;

        float screenRatio = (float)Screen.width / (float)Screen.height;

        Vector3 dimension = transform.localPosition;

        dimension.x = dimension.x * (screenRatio / refScreenRatio);

        return dimension;

    }
}
