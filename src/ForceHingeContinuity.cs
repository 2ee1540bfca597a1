/*
 * Keeps a three-joint chain bending about one hinge axis. The hinge is stored relative to Upper
 * and to Lower, and ApplyUpdate turns Upper and then Lower so that the chain's bend plane matches
 * it. The constructor runs Init once, so the pose at construction fixes both stored hinges;
 * ApplyUpdate then works on whatever pose the joints have when it is called.
 */
using UnityEngine;

public class ForceHingeContinuity
{
    public Transform Upper;
    public Transform Lower;
    public Transform End;
    Vector3 lowerhinge;

    public Vector3 hinge = Vector3.right;
    Vector3 worldhinge
    {
        get
        {
            return Upper.rotation * hinge;
        }
        set
        {
            hinge = Upper.InverseTransformVector(value);
        }
    }

    public ForceHingeContinuity(Transform parentToJoint, Transform theJoint, Transform childOfJoint, Vector3 hingeaxis)
    {
        Upper = parentToJoint;
        Lower = theJoint;
        End = childOfJoint;
        hinge = hingeaxis;
        Init();
    }

    void Init()
    {
        // If any joint is missing, the chain is rebuilt from End's parent and grandparent; if that
        // still fails, Init returns with lowerhinge left at zero.
        if (failtest())
        {
            if (End != null && End.parent != null)
            {
                Lower = End.parent;
                if (Lower.parent != null)
                {
                    Upper = Lower.parent;
                }
            }
            if (failtest())
            {
                return;
            }
        }

        Vector3 ewv = End.position - Upper.position;

        Vector3 wh = worldhinge;
        // Makes the hinge perpendicular to the Upper-to-End direction before it is stored.
        Vector3.OrthoNormalize(ref ewv, ref wh);
        worldhinge = wh;
        lowerhinge = Lower.InverseTransformVector(worldhinge);
    }

    public void ApplyUpdate()
    {
        if (failtest())
        {
            return;
        }

        // The world rotations of Lower and End are saved first, so they can be put back after the
        // joints above them are turned.
        Quaternion endrot = End.rotation;
        Quaternion lowerrot = Lower.rotation;

        Vector3 UL = (Lower.position - Upper.position).normalized;
        Vector3 LE = (End.position - Lower.position).normalized;
        Vector3 cross = Vector3.Cross(UL, LE);

        // Get axis & angle to move Cross vector (PRE) to HINGE vector (GOAL)

        Vector3 axis = Vector3.Cross(worldhinge, cross).normalized;
        float angle = Vector3.Angle(cross, worldhinge);

        // Apply this axis & angle to upper arm rotation
        Upper.RotateAround(Upper.position, axis, angle);

        // restore lower rotation
        Lower.rotation = lowerrot;

        // now reverse

        Vector3 hLE = Lower.rotation * lowerhinge;
        Vector3 hCross = Vector3.Cross(hLE, cross).normalized;
        float hangle = Vector3.Angle(cross, hLE);
        Lower.RotateAround(Lower.position, hCross, hangle);

        End.rotation = endrot;
    }

    bool failtest()
    {
        if (End == null)
        {
            return true;
        }
        if (Lower == null)
        {
            return true;
        }
        if (Upper == null)
        {
            return true;
        }
        return false;
    }
}
