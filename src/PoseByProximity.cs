/*
 * A pose layer weighted by distance. It compares two points, each a transform plus a local-rotated
 * offset, and gives full weight at min distance or closer, fading to none at max. Gizmos draw both
 * radii around the target point.
 */
using UnityEngine;

public class PoseByProximity : PoseBase
{
    public Transform origin;
    public Vector3 originOffset;
    public Transform target;
    public Vector3 targetOffset;

    [Range(0,2)]
    public float min = 0.1f;

    [Range(0,2)]
    public float max = 0.25f;

    private void Start()
    {
        if(origin == null)
        {
            // With no origin set, this component's own transform is used.
            origin = transform;
        }
    }

    protected override void UpdateBlend()
    {
        if(target != null && origin != null)
        {
            // Offsets are rotated by each transform's rotation but not scaled, so they are
            // measured in world units.
            Vector3 originLocation = origin.position + (origin.rotation * originOffset);
            Vector3 targetLocation = target.position + (target.rotation * targetOffset);

            // With min 0.1 and max 0.25, a distance of 0.1 or less gives 1, 0.175 gives 0.5, and
            // 0.25 or more gives 0.
            blend = Mathf.InverseLerp(max, min, Vector3.Distance(originLocation, targetLocation));
        }
    }
    void OnDrawGizmos()
    {
        if (target != null && origin != null)
        {
            Vector3 originLocation = origin.position + (origin.rotation * originOffset);
            Vector3 targetLocation = target.position + (target.rotation * targetOffset);

            Gizmos.color = Color.gray;
            // The grey spheres are drawn around the target point, so the origin point crossing
            // them marks where blending starts and where it is full.
            Gizmos.DrawWireSphere(targetLocation, min);
            Gizmos.DrawWireSphere(targetLocation, max);

            Gizmos.color = Color.white;
            Gizmos.DrawLine(originLocation, targetLocation);
        }
    }
}
