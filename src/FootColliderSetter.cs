/*
 * Sizes and places a capsule collider along the foot, from the heel to the toe–tip midpoint,
 * lifted by upaxis in the foot's space. Start fills a missing tip with the toe's first child, then
 * runs UpdateSize, which is also on the context menu.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

public class FootColliderSetter : MonoBehaviour
{
    public ScaleAvatar scaleAvatar;
    public Vector3 upaxis = Vector3.up;
    public CapsuleCollider capsule;
    public Transform heel;
    public Transform toe;
    public Transform tip;
    public Transform foot;
    public int direction;
    public bool Shoe;

    void Start()
    {
        if (tip == null)
        {
            tip = toe.GetChild(0);
        }
        UpdateSize();
    }

    [ContextMenu("UpdateSize")]
    void UpdateSize()
    {
        Shoe = false;
        var bottom = heel.position;
        var top = Shoe ? tip.position : (tip.position + toe.position) / 2;

        float height = (bottom - top).magnitude;

        var center = ((bottom + top) / 2) + foot.transform.TransformVector(upaxis);
        capsule.center = capsule.transform.InverseTransformPoint(center);
        capsule.height = capsule.transform.InverseTransformVector((Vector3.left * height)).magnitude;
        // upaxis is both the center offset and the radius, e.g. (0, 0.05, 0) gives radius 0.05.
        capsule.radius = upaxis.magnitude;
        capsule.direction = direction;
    }
}
