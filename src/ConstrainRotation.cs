using System;
using UnityEngine;

/// <summary>
/// Swing and roll limiter for one joint. It keeps a persistent correction in world that is blended
/// toward the limited pose each call, so a copy of the struct carries its own correction state.
/// </summary>
[Serializable]
public struct ConstrainRotation
{

    public enum RollBehaviour
    {
        Saddel,
        Turret
    }
    public Vector3 MainAxis;    // The primary axis around which rotation is driven. Default is forward (Z-axis)
    public Vector3 SecondAxis;    // The secondary axis used for constraining rotation relative to the first. Default is up (Y-axis).
    public float maxXSwing;   // Maximum allowed swing to the right along the local X-axis
    public float minXSwing;  // Maximum allowed swing to the left along the local X-axis.  
    public float maxYSwing;    // Maximum upward roll around the local Y-axis.
    public float minYSwing;        // Maximum downward roll around the local Y-axis.
    public float maxRoll;         // Maximum twist around the the MainAxis
    public float minRoll;         // Maximum twist around the the MainAxis
    public Quaternion world;     // The world-space orientation from which constraints are measured. This represents the current root transform.
    public Quaternion freeRotation;   // Local free-moving rotation computed from external input, before constraint correction.
    public Quaternion referenceRotation;  // Reference rotation from which limits are measured, usually derived from another bone or parent transform/
    public RollBehaviour rollBehaviour; // Controls how roll is computed: Saddle (mimics horse saddle bending) or Turret (free rotation around constrained axis).

    public bool headingOnly;

    /// <summary>
    /// Only X swing gets a default range of -80 to 80 degrees. Y swing and roll default to zero, so
    /// they are clamped to the reference pose until limits are set.
    /// </summary>
    public ConstrainRotation(bool onlyheading)
    {
        MainAxis = Vector3.forward;
        SecondAxis = Vector3.up;
        world = Quaternion.identity;
        freeRotation = Quaternion.identity;
        referenceRotation = Quaternion.identity;
        maxXSwing = 80;
        minXSwing = -80;

        maxYSwing = 0;
        minYSwing = 0;

        maxRoll = 0;
        minRoll = 0;

        rollBehaviour = RollBehaviour.Turret;

        headingOnly = onlyheading;
    }

    /// <summary>
    /// Restores only the axes and the stored correction. The limits, roll behaviour and headingOnly
    /// keep their values.
    /// </summary>
    public void Reset()
    {
        MainAxis = Vector3.forward;
        SecondAxis = Vector3.up;
        world = Quaternion.identity;

    }

    /// <summary>
    /// t is the blend factor toward the corrected world rotation. With 1 the limit applies at once,
    /// and with smaller values violations are eased out over several calls. When reset is true, the
    /// target becomes referenceRotation times the inverse of freeRotation, so the clamped pose is
    /// ignored.
    /// </summary>
    public Quaternion ApplyLimitRotation(Quaternion _freeRotation, Quaternion _referenceRotation, float t, bool reset = false)
    {
        freeRotation = _freeRotation;
        referenceRotation = _referenceRotation;

        // Compute the limited version of the heading in a referential space
        Quaternion inRefSpaceHeading = Quaternion.Inverse(referenceRotation) * world * freeRotation;
        // Limits are evaluated in reference space, so the stored world correction is applied
        // before measuring. Without it, a pose already corrected last call would be measured raw.
        Quaternion limitedRefSpaceHead = WithinLimits(inRefSpaceHeading) ;


        // Calculate the new rotation of the world space so that the freerotation complies with the limits
        Quaternion sourceLocalHeadingMod = (reset ? referenceRotation : referenceRotation * limitedRefSpaceHead) * Quaternion.Inverse(freeRotation);
        // Keeps only the direction the corrected forward points. Any twist the correction would
        // add about that direction is dropped.
        if (headingOnly)
            sourceLocalHeadingMod = Quaternion.LookRotation((sourceLocalHeadingMod * Vector3.forward).normalized);


        // Lerp is used rather than Slerp. For very different rotations this blends non-uniformly,
        // but it is cheap per frame.
        world = Quaternion.Lerp(world, sourceLocalHeadingMod, t);
        // Set the new position for the held object with limitationss
        return world * freeRotation;
    }

    public void Draw(Vector3 position)
    {
        Debug.DrawRay(position, referenceRotation * Vector3.forward * 0.1f, Color.blue);
        Debug.DrawRay(position, referenceRotation * Vector3.up * 0.1f, Color.green);
        Debug.DrawRay(position, freeRotation * Vector3.forward * 0.1f, Color.magenta);
        Debug.DrawRay(position, freeRotation * Vector3.up * 0.1f, Color.grey);
    }


    #region new guys
    // ========================================================
    // NORMALIZING SWING LIMITER
    // ========================================================
    public Quaternion WithinLimits(Quaternion localRotation)
    {

        // Order matters here. Yaw is clamped first, then pitch is measured against the
        // yaw-projected forward, then roll is measured on the already limited forward and up.
        Vector3 forward  = localRotation * MainAxis;
        Vector3 up = localRotation * SecondAxis;
        Vector3 right = Vector3.Cross(forward, up);


        // Clamp yaw
        float tempX = (maxXSwing + minXSwing) /2f;
        // The range is centred on its midpoint, so a single angle check covers asymmetric limits.
        // For example, with min -80 and max 40 the centre is -20 and the half-width is 60 on
        // either side.
        Vector3 swingXVector = Vector3.ProjectOnPlane(forward, Vector3.right);
        Vector3 swingXLimit  = Quaternion.AngleAxis(tempX, Vector3.right) * Vector3.forward;
        Vector3 axisX = Vector3.Cross(swingXVector,swingXLimit);
        float signX = Mathf.Sign(Vector3.Dot(axisX, right));

        // Max(...,0) rotates only by the amount beyond the limit, so poses inside the range pass
        // unchanged. signX picks which bound applies from the side of the centre the forward lies
        // on.
        localRotation =  Quaternion.AngleAxis(Mathf.Max(Vector3.Angle(swingXVector, swingXLimit) + (signX > 0 ? - maxXSwing + tempX : minXSwing - tempX),0), axisX) * localRotation;
        
        
        
        // Clamp pitch
        Vector3 swingXLocal = swingXVector;
        // Pitch is measured within the plane containing the yaw-projected forward, so yaw already
        // clamped above is not counted again.
        Vector3 rotationPlane = Vector3.Cross(swingXLocal,Vector3.left);
        Vector3 swingYVector = Vector3.ProjectOnPlane(forward,rotationPlane);
        Vector3 axisY = Vector3.Cross(swingYVector, swingXLocal);

        float signY = Mathf.Sign(Vector3.Dot(axisY, up));
        // Pitch limits are not centred like yaw. maxYSwing and minYSwing are added as given to the
        // angle from the yaw-projected forward.
        localRotation = Quaternion.AngleAxis(Mathf.Max(Vector3.Angle(swingYVector, swingXLocal) + (signY > 0 ? -maxYSwing : minYSwing),0), axisY) * localRotation;


        // roll

        // recompute limited forward & up
        forward  = localRotation * MainAxis;
        up       = localRotation * SecondAxis;

        Quaternion swingQ;
        // Saddel measures twist against an up vector carried through the yaw projection first.
        // Turret measures it with the shortest swing from MainAxis.
        if (rollBehaviour == RollBehaviour.Saddel)
        {
            swingQ = Quaternion.FromToRotation(swingXVector, forward)
                * Quaternion.FromToRotation(MainAxis, swingXVector);
        }
        else
        {
            // turret roll: keep reference axis fixed
            swingQ = Quaternion.FromToRotation(MainAxis, forward);
        }
        Vector3 upSwing = swingQ * SecondAxis;
        Vector3 rollPlane = Vector3.Cross(upSwing, up);
        float signZ = Mathf.Sign(Vector3.Dot(rollPlane, forward));
        // The correction uses the negated rollPlane as its axis, so it turns up back toward
        // upSwing by the excess over the roll limit.
        localRotation = Quaternion.AngleAxis(Mathf.Max(Vector3.Angle(up, upSwing) + (signZ > 0 ? -maxRoll : minRoll),0), -rollPlane) * localRotation;
        return localRotation;
    }
    
    #endregion

}
