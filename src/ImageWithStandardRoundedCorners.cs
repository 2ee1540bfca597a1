/*
 * Feeds the base rounded-corner image its radius from a shared float variable.
 */
using UnityEngine;

public class ImageWithStandardRoundedCorners : ImageWithRoundedCornersAbstract
{
    public FloatVariable radius;

    protected override float GetRadius()
    {
        return radius.Value; 
    }
}
