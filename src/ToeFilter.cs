/*
 * Grounds the feet and bends the toes after each frame. Start caches each foot's foot, toe and
 * toe-tip bones and the toe's rest local rotation. In AfterFrame, each leg can first be pushed up
 * so the foot collider stays above y = 0. The toe is then reset to rest, and a tip target is
 * chosen for three cases: sliding, falling or standing. The target is projected into the toe's
 * bending plane and the toe is turned toward it, blended by the filter weight. ResetToes puts the
 * rest rotations back when the filter is disabled or destroyed.
 */
using System.Linq;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class ToeFilter : Filter
{
    [FilterParam(Title = "Feet above floor", SupportsLive = true)]
    public bool KeepFeetAboveGround;

    struct Foot
    {
        public Transform foot, toe, tip;
        public Quaternion initRotation;
        public bool right;

        public Foot(SmartsuitStudioActor actor, bool right)
        {
            this.right = right;
            foot = actor.Bone(right ? HumanBodyBones.RightFoot : HumanBodyBones.LeftFoot);
            toe = actor.Bone(right ? HumanBodyBones.RightToes : HumanBodyBones.LeftToes);
            // The toe's first child marks the toe tip, so each toe bone must have a child.
            tip = toe.GetChild(0);
            // The rest pose is captured once at Start and restored at the start of every frame.
            initRotation = toe.localRotation;
        }
    }

    private Foot[] feet;

    public override Color GetCurveColor(int i)
    {
        return Colors.Filter.ToeColor;
    }

    public override bool IsPreprocessable => false;

    protected override void Start()
    {
        base.Start();
        feet = new Foot[] { new Foot(FilteredActor.Actor, true), new Foot(FilteredActor.Actor, false) };
    }


    public override bool ResetCurves()
    {
        return base.ResetCurves();
    }

    Vector3 HeadingForward(Quaternion quat, Vector3 fw, Vector3 up)
    {
        // Maps f.y through acos to the range -1..1. For example, f straight up gives -1 and the
        // result turns to -u, horizontal f gives 0 and stays f, and f straight down gives 1 and
        // becomes u. The result is then flattened to the ground plane.
        Vector3 f = quat * fw;
        Vector3 u = quat * up;

        var angleF = Mathf.Acos(f.y) / Mathf.PI;
        angleF = (angleF - 0.5f) * 2;
        float lerp = angleF;

        Vector3 newForward = Vector3.Lerp(f, u * Mathf.Sign(lerp), lerp * Mathf.Sign(lerp));

        //Remove vertical
        newForward.y = 0;

        newForward = newForward.normalized;
        return newForward;
    }

    protected override void AfterFrame(float time, int currentFrame, Frame frame)
    {
        base.AfterFrame(time, currentFrame, frame);

        foreach (Foot foot in feet)
        {
            // Live actors always get full weight; recorded clips take the weight curve at the
            // current normalized time.
            float weight = FilteredActor.Actor.isLive ? 1 : Weight(NormalizedTime);
            
            if (KeepFeetAboveGround)
            {
                //Potential Floor Collision
                float lowest = Mathf.Max(-Jalvorix.Physics.LowestPointOnCollider(foot.foot.GetComponentPerformance<Collider>()).y, 0);
                // The lift is the collider's depth below y = 0. A lowest point at -0.02 pushes the
                // leg up by 0.02 times the weight, and a foot above the floor gets 0.
                Vector3 motion = new Vector3(0, lowest * weight);
                if (foot.right)
                {
                    IKTools.Push(FilteredActor.Kinematic.RightLeg, motion);
                }
                else
                {
                    IKTools.Push(FilteredActor.Kinematic.LeftLeg, motion);
                }
            }

            // Resetting first makes every measurement below start from the rest pose, not from
            // last frame's bent toe.
            foot.toe.localRotation = foot.initRotation;
            var orig = foot.toe.position;
            var dir = foot.toe.right;
            var tipPos = foot.tip.position;
            // toeZ is the tip's offset along the foot's local z axis; the inverse transform
            // includes the foot's scale.
            float toeZ = foot.foot.InverseTransformVector(tipPos - orig).z;
            var offset = new Vector3(0, toeZ, 0);

            //Gravity
            //Point of foot on floor
            Vector3 restPos = (tipPos - orig) + offset;

            //Move center of Circle above floor
            orig -= offset;

            // The tip can swing on a circle of this radius around the lowered centre.
            float toeLength = Vector3.Distance(tipPos, orig);

            // fallForward is where the tip would lie if the toe dropped along the foot's flattened
            // heading.
            Vector3 fallForward = HeadingForward(foot.foot.rotation, Vector3.down, Vector3.back) * toeLength;

            //Sliding Point
            if ((orig + fallForward).y < 0)
            {
                // If even that dropped point is below the floor, the tip slides there.
                tipPos = orig + fallForward;
            }
            //Falling Down
            else if (tipPos.y < 0)
            {
                // Ten rounds of flattening to y = 0 and pushing back onto the circle draw the
                // point toward where the circle meets the floor.
                Vector3 middle = orig + ((fallForward + restPos) / 2).normalized * toeLength;
                for (int i = 0; i < 10; ++i)
                {
                    middle.y = 0;
                    middle = orig + (middle - orig).normalized * toeLength;
                }

                tipPos = middle;
            }
            //Still Standing
            else
            {
                tipPos = orig + restPos;
            }

            // A NaN target, for example from a zero heading, skips this foot.
            if (float.IsNaN(tipPos.x))
                continue;

            //Toe Orientation
            Plane plane = new Plane(dir, orig);
            // A horizontal ray along the toe's right axis carries the tip into the plane through
            // orig with that axis as normal. If the raycast fails, the tip stays where it is.
            Ray ray = new Ray(tipPos, new Vector3(dir.x, 0, dir.z));
            float enter = 0.0f;

            if (plane.Raycast(ray, out enter))
                tipPos = ray.GetPoint(enter);

            Vector3 toeForward = (tipPos - orig).normalized * toeLength;

            // When the centre is below toeZ, an upward-pointing toe is flattened and kept in the
            // bending plane.
            if (orig.y < toeZ && toeForward.y > 0)
            {
                toeForward.y = 0;
                toeForward = Vector3.ProjectOnPlane(toeForward, dir);
            }


            Vector3 toeUp = Vector3.Cross(toeForward, dir);
            toeUp = Vector3.ProjectOnPlane(toeUp, dir);

            // LookRotation needs a nonzero direction, so a NaN or zero toeUp ends AfterFrame at
            // this point.
            if (float.IsNaN(toeUp.x) || toeUp.magnitude == 0)
                return;
            //let Toes look at
            Quaternion lookDir = Quaternion.LookRotation(toeUp, -toeForward);
            // The toe's forward becomes toeUp and its up becomes the reversed toe direction.
            // Weight 0 keeps the rest rotation and weight 1 fully applies the new one.
            foot.toe.rotation = Quaternion.Lerp(foot.toe.rotation, lookDir, weight);
        }
    }

    /// <summary>
    /// Removes the filter's toe bend by writing back the rotations cached in Start.
    /// </summary>
    void ResetToes()
    {
        foreach (Foot foot in feet)
        {
            foot.toe.localRotation = foot.initRotation;
        }
    }

    public override void OnFilterDisabled()
    {
        base.OnFilterDisabled();
        ResetToes();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ResetToes();
    }
}
