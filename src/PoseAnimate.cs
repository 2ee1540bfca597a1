/*
 * A pose layer whose blend weight is set directly from an inspector slider between 0 and 1.
 */
using UnityEngine;

public class PoseAnimate : PoseBase
{
    [Range(0, 1)]
    public float Weight;

    private void Update()
    {
        blend = Weight;
    }
}
