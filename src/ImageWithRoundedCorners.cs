/*
 * Feeds the inspector-set radius to the base class, which writes it into the instanced material.
 */
using UnityEngine;

public class ImageWithRoundedCorners : ImageWithRoundedCornersAbstract
{
    public float radius;

    protected override float GetRadius()
    {
        return radius;
    }
}
