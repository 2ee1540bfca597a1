using UnityEngine;

// attempt to blend more controlled poses using orientations (direction vectors) of 
// spaces and targets.

public class PoseByOrientation : PoseBase
{
    public Transform originSpace;
    public Transform target;

    public Vector3 eulerOffset;


    /// <summary>
    /// This extra rotation is applied in the target's local space before it is compared, so the
    /// target's rest frame can be lined up with the origin.
    /// </summary>
    Quaternion offset
    {
        get { return Quaternion.Euler(eulerOffset); }
    }

    [Range(0, 180)]
    public float AimMin = 30;
    [Range(0, 180)]
    public float AimMax = 90;

    [Range(0,180)]
    public float RollMin = 30;
    [Range(0,180)]
    public float RollMax = 90;

    internal float aimblend;
    internal float rollBlend;

    /// <summary>
    /// Works out a blend from two angles between originSpace and target. It uses aim (the forward
    /// axes) and roll (the left axes), each fading from 1 at its Min angle down to 0 at its Max
    /// angle. The overall weight is the product of the two, so the pose only shows fully when both
    /// angles are close.
    /// </summary>
    protected override void UpdateBlend()
    {
        // Without both transforms the blend keeps its last value.
        if(originSpace == null || target == null)
        {
            return;
        }

        Quaternion originRot = originSpace.rotation;
        Quaternion targetRot = target.rotation*offset;

        Vector3 originForward = originRot * Vector3.forward; 
        Vector3 targetForward = targetRot * Vector3.forward; // orient each space dependent on where we are in two space

        // The left axes are compared to measure roll, because twisting about the forward axis
        // moves them while forward stays put.
        Vector3 originSide = originRot * Vector3.left;
        Vector3 targetSide = targetRot * Vector3.left;

        // The arguments are reversed so small angles give high weights. With AimMin 30 and AimMax
        // 90, 20 degrees gives 1, 60 degrees gives 0.5 and 100 degrees gives 0.
        aimblend = Mathf.InverseLerp(AimMax, AimMin, Vector3.Angle(originForward, targetForward));
        rollBlend = Mathf.InverseLerp(RollMax, RollMin, Vector3.Angle(originSide, targetSide));

        // Both factors must be non-zero. For example, an aim of 0.5 and a roll of 0.5 give 0.25.
        blend = (aimblend * rollBlend);

    }
    /// <summary>
    /// Draws a fan from pos with 12 segments sweeping from -angle to +angle around orient's local
    /// up at radius size, then closes it back to pos.
    /// </summary>
    void DrawGizmoAngle(Vector3 pos, Quaternion orient, float angle, float size)
    {
        int steps = 12;
        Vector3 prevpoint = pos;
        for (int i = 0; i < steps + 1; i++)
        {
            float LerpAngle = Mathf.Lerp(-angle, angle, (1.0f / (float)steps) * (float)i);
            var quatsA = orient * Quaternion.AngleAxis(LerpAngle, Vector3.up);
            var vectA = quatsA * Vector3.forward;
            var v1_worldPos = pos + vectA * (size);

            Gizmos.DrawLine(prevpoint, v1_worldPos);
            prevpoint = v1_worldPos;
        }
        Gizmos.DrawLine(prevpoint, pos);
    }

    public float GizmoSize = 1.0f;
    void OnDrawGizmos()
    {
        if(originSpace == null || target == null)
        {
            return;
        }
        // The blend is recomputed here so the spheres match the current transforms even when the
        // layer isn't being applied.
        UpdateBlend();

        Quaternion originRot = originSpace.rotation;
        Quaternion targetRot = target.rotation * offset;

        Vector3 originFwd = originRot * Vector3.forward;
        Vector3 originUp = originRot * Vector3.up;

        Gizmos.color = Color.blue;
        // The blue line is the origin's forward, drawn from the target so it can be read against
        // the aim fans.
        Gizmos.DrawLine(target.position, target.position + originFwd * (GizmoSize*1.5f));

        DrawGizmoAngle(target.position, targetRot, AimMin, GizmoSize * 0.9f);

        Gizmos.color = Color.blue * 0.5f;
        DrawGizmoAngle(target.position, targetRot, AimMax,  GizmoSize * 1.0f);
        // The sphere radius grows with aimblend, so its size shows the aim weight.
        Gizmos.DrawWireSphere(target.position, GizmoSize * aimblend);

        // Pitching by -90 degrees tips the fan into the plane where roll is measured.
        var rollQuatTarget = targetRot * Quaternion.Euler(-90.0f, 0, 0);  // rotate the look vector

        Gizmos.color = Color.green;
        Gizmos.DrawLine(target.position, target.position + originUp * (GizmoSize * 1.5f));

        DrawGizmoAngle(target.position, rollQuatTarget, RollMin, GizmoSize * 0.9f);

        Gizmos.color = Color.green * 0.5f;
        DrawGizmoAngle(target.position, rollQuatTarget, RollMax, GizmoSize);
        Gizmos.DrawWireSphere(target.position, GizmoSize * rollBlend);

        Gizmos.color = Color.white;
        // The white sphere shows the combined weight that is actually applied.
        Gizmos.DrawWireSphere(target.position, GizmoSize * blend);

    }
}
