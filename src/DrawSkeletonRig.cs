/*
 * Holds a serialized SkeletonRig reference and a colour, yellow by default.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class DrawSkeletonRig : MonoBehaviour
{

    [SerializeField]
    SkeletonRig skeletonRig;

    [SerializeField]
    Color color = Color.yellow;

}
