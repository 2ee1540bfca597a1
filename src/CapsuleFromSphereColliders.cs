/*
 * Fits a capsule collider around two sphere colliders: it is centred between the sphere centres,
 * reaches from the far side of one sphere to the far side of the other, and takes their average
 * radius. Values are worked out in world space and then converted into the capsule's local space.
 * The fit is redone on each avatar rescale event and from the Inspector context menu, not at
 * Start.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
public class CapsuleFromSphereColliders : MonoBehaviour
{
    public ScaleAvatar scaleAvatar;

    public CapsuleCollider capsule;

    public SphereCollider sphere1;
    public SphereCollider sphere2;

    public int direction;

    void Start()
    {
        if (scaleAvatar)
        {
            scaleAvatar.OnRescale += UpdateCapsule;
        }
        else
        {
            Debug.Log("ScaleAvatar not set for CapsuleFromSphereColliders");
        }
    }


    [ContextMenu("UpdateCapsule")]
    void UpdateCapsule()
    {
        if (capsule == null ||
            sphere1 == null ||
            sphere2 == null)
        {
            return;
        }

        Vector3 center1 = sphere1.transform.TransformPoint(sphere1.center);
        Vector3 center2 = sphere2.transform.TransformPoint(sphere2.center);

        // World radius is the local radius sent through the transform along x, so the sphere's x
        // scale is included.
        float sphere1TransformedRadius = sphere1.transform.TransformVector(Vector3.left * sphere1.radius).magnitude;
        float sphere2TransformedRadius = sphere2.transform.TransformVector(Vector3.left * sphere2.radius).magnitude;
        float averageTransformedRadius = (sphere1TransformedRadius + sphere2TransformedRadius) / 2;

        Vector3 transformedCenter = (center1 + center2) / 2;

        // End-to-end length: for example, centres 1 apart with world radii 0.2 and 0.3 give 1.5.
        float transformedDistance = Vector3.Distance(center1, center2) + sphere1TransformedRadius + sphere2TransformedRadius;

        capsule.center = capsule.transform.InverseTransformPoint(transformedCenter);
        // Turning an x-axis vector back into local space undoes the capsule's own scale on that
        // axis.
        capsule.height = capsule.transform.InverseTransformVector(Vector3.left * transformedDistance).magnitude;

        capsule.radius = capsule.transform.InverseTransformVector(Vector3.left * averageTransformedRadius).magnitude;

        // Unity's capsule axis index: 0 is x, 1 is y and 2 is z.
        capsule.direction = direction;
    }
}
