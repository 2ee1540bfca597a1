/*
 * Makes elbows and knees behave as hinges. Start builds one ForceHingeContinuity per lower arm and
 * lower leg. Each is built from the bone's parent, the bone, a child and a local axis. After every
 * frame, once the base filter has run, each hinge is asked to apply its update. Hinge also draws
 * debug rays of the bone and parent directions before building the constraint.
 */
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class JointFilter : Filter
{
    ForceHingeContinuity[] hinges;

    public override Color GetCurveColor(int i)
    {
        return Color.gray;
    }

    ForceHingeContinuity Hinge(Transform transform, Vector3 axis, Transform child = null)
    {
        // With no child given, the bone's first child is used, so the bone must have at least one
        // child.
        if (child == null)
            child = transform.GetChild(0);
        
        // Saves the child's world rotation so it can be put back just before the hinge is
        // constructed.
        Quaternion childQ = Quaternion.identity;
        if (child)
            childQ = child.rotation;
        
        Vector3 boneDown = transform.rotation * new Vector3(0, -1, 0);
        // Reads transform.parent without a check, so the bone must have a parent.
        Vector3 parentDown = transform.parent.rotation * new Vector3(0, -1, 0);
        Vector3 Pos = transform.position;
        Vector3 forwardParent = -transform.parent.forward;
        Vector3 forward = -transform.forward;

        
        // For a straight limb the two down vectors are parallel, the cross product is zero and the
        // normalized axis stays zero.
        Vector3 initialAxis = Vector3.Cross(boneDown, parentDown).normalized;
        // Flips the axis so it lies on the same side as the sum of the reversed parent and bone
        // forwards. This axis only feeds the cyan debug ray.
        if (Vector3.Dot(initialAxis, forwardParent + forward) < 0)
        {
            initialAxis = -initialAxis;
        }

        
        Debug.DrawRay(Pos, boneDown * 0.3f, Color.green);
        Debug.DrawRay(Pos, -parentDown * 0.3f, Color.yellow);
        
        Debug.DrawRay(Pos, forwardParent * 0.25f, Color.green);
        Debug.DrawRay(Pos, forward * 0.25f, Color.yellow);
        
        Debug.DrawRay(Pos, initialAxis * 0.2f, Color.cyan);
            
        
        //Return transforms before Hinge was constructed that way the Hinge applies rotations to the initial Bones.
        if (child)
            child.rotation = childQ;
        // The hinge gets the axis argument, not the computed initialAxis.
        return new ForceHingeContinuity(transform.parent, transform, child, axis);
    }

    protected override void Start()
    {
        base.Start();
        // Slots are left arm, right arm, left leg, right leg; the axis sign is mirrored between
        // sides, and arms and legs use opposite signs for the same side.
        hinges = new ForceHingeContinuity[4];
        // Arms left
        hinges[0] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerArm), -Vector3.forward, null);
        // Arms right
        hinges[1] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.RightLowerArm), Vector3.forward, null);
            
        // Legs left
        hinges[2] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg), Vector3.forward, null);
        // Legs right
        hinges[3] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg), -Vector3.forward, null);

    }

    protected override void AfterFrame(float time, int currentFrame, Frame frame)
    {
        base.AfterFrame(time, currentFrame, frame);
        
        // hinges is only created in Start, so this loop depends on Start having run.
        foreach (var hinge in hinges)
        {
            hinge.ApplyUpdate();
        }
    }
    
}
