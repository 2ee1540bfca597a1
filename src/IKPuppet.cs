/*
 * Drives a puppet from a master pose, with per-hand IK and hand-to-body collision. Each Update
 * eases each hand's IK weight towards the target set by setTarget, and drops the IK target once
 * the weight has eased back out. It then retargets from the master, pushes hands out of nearby
 * puppets' spheres, blends the hand controllers towards their targets and updates the puppet. With
 * scaleTranslate the hip motion is scaled and the collision and IK steps run again. LateUpdate
 * restores the pose with per-region live weights and can reapply IK after animation.
 */
using static Puppet;
using UnityEngine;

public class IKPuppet : MonoPuppet
{
    public Transform LeftHandIK;
    public float LeftHandBlend;

    public Transform RightHandIK;
    public float RightHandBlend;

    public bool scaleTranslate = false;
    public bool dontRotate = false;

    /// <summary>
    /// Targets and speeds set by setTarget; easeTarget moves the hand blends towards these each
    /// frame.
    /// </summary>
    private float leftblendtarget = 0;
    private float leftblendspeed;

    private float rightblendtarget = 0;
    private float rightblendspeed;

    private SphereCollider[] spheres;

    private SphereCollider hipSphere;
    private SphereCollider leftSphere;
    private SphereCollider rightSphere;


    /// <summary>
    /// Shared by all instances and refilled whenever any instance runs init; CollisionTest reads
    /// it.
    /// </summary>
    private static IKPuppet[] allPuppets;

    public Vector3 TranslationScale = Vector3.one;
    [Range(0f, 1f)]
    public float LiveBlend = 1;
    [Range(0f, 1f)]
    public float LiveHead = 1;
    [Range(0f, 1f)]
    public float LiveTorso = 1;
    [Range(0f, 1f)]
    public float LiveLeftArm = 1;
    [Range(0f, 1f)]
    public float LiveRightArm = 1;
    [Range(0f, 1f)]
    public float LiveHipsnLegs = 1;

    private Vector3 blendPosOffset = Vector3.zero;
    private Quaternion blendRotOffset = Quaternion.identity;

    public bool IKOverrideAnimation = false;

    public SphereCollider[] getSpheres()
    {
        return spheres;
    }

    public SphereCollider getHipSphere()
    {
        return hipSphere;
    }

    /// <summary>
    /// Gives one weight per entry passed to RestorePose: hip, two spine midpoints around torso,
    /// head, four left-arm entries, four right-arm entries and eight leg entries (21 in all). A
    /// midpoint averages its neighbours: LiveHipsnLegs 1 and LiveTorso 0 give 0.5.
    /// </summary>
    float[] blendFloat
    {
        get
        {
            return new float[] { LiveHipsnLegs,
                ( LiveHipsnLegs + LiveTorso ) / 2,
                LiveTorso,
                ( LiveTorso + LiveHead ) / 2,
                LiveHead,

                LiveLeftArm,
                LiveLeftArm,
                LiveLeftArm,
                LiveLeftArm,

                LiveRightArm,
                LiveRightArm,
                LiveRightArm,
                LiveRightArm,

                LiveHipsnLegs,
                LiveHipsnLegs,
                LiveHipsnLegs,
                LiveHipsnLegs,
                LiveHipsnLegs,
                LiveHipsnLegs,
                LiveHipsnLegs,
                LiveHipsnLegs
            };
        }
    }

    public float avgBlend
    {
        get
        {
            // Despite the name, this is the smallest of the six live weights, so any single region
            // below 1 makes it below 1.
            return Mathf.Clamp01(Mathf.Min(new float[] { LiveBlend, LiveHipsnLegs, LiveLeftArm, LiveRightArm, LiveTorso, LiveHead }));
        }
    }

    public void StartBlend()
    {
        // Keeps only the hip's horizontal offset, so the blend does not lift or drop the figure.
        blendPosOffset = _puppet.Bones[(int)Limp.Hip].localPosition;
        blendPosOffset.y = 0;

        Vector3 dir = _puppet.Bones[(int)Limp.Hip].localRotation * Vector3.up;
        dir.y = 0;

        // Yaw rotation taking the backward axis onto the hip's flattened up direction; LateUpdate
        // applies it while LiveBlend is below 1.
        blendRotOffset =  Quaternion.FromToRotation(Vector3.back, dir.normalized);

        Debug.DrawRay(blendPosOffset, blendRotOffset * Vector3.up, Color.green, 1f);
    }

    public void setTarget(Limp limp, Transform target, float speed = 10)
    {
        if (target != null)
        {
            Debug.Log("target set: " + target.name);
        }
        else
        {
            Debug.Log("target not set.");
        }

        // A non-null target eases the hand in towards weight 1; null eases it out towards 0.
        float targetamount = target != null ? 1 : 0;

        switch (limp)
        {
            case Limp.LeftHand:
                leftblendtarget = targetamount;
                // On release the old target stays in place so the hand can blend back out; Update
                // clears it only when easeTarget reports the weight is back at the target.
                if (targetamount == 1)
                {
                    LeftHandIK = target;
                }
                leftblendspeed = speed;
                break;
            case Limp.RightHand:
                rightblendtarget = targetamount;
                if (targetamount == 1)
                {
                    RightHandIK = target;
                }
                rightblendspeed = speed;
                break;
            default:
                Debug.Log("unhandled" + limp.ToString());
                break;
        }
    }

    public override void init()
    {
        //get colliders
        spheres = GetComponentsInChildren<SphereCollider>();

        if (hipSphere == null)
        {
            TryGetSphere(_puppet.Bones[(int)Limp.Hip], out hipSphere);
        }

        if (leftSphere == null)
        {
            TryGetSphere(_puppet.Bones[(int)Limp.LeftHand], out leftSphere);
        }

        if (rightSphere == null)
        {
            TryGetSphere(_puppet.Bones[(int)Limp.RightHand], out rightSphere);
        }



        allPuppets = FindObjectsOfType(typeof(IKPuppet)) as IKPuppet[];
    }

    public void setMaster(MonoPuppet puppet)
    {
        master = puppet;
        useMaster = master != null;
        // A puppet with a master is marked as not being a master itself.
        _puppet.Master = master == null;
    }

    public override void Update()
    {

        // A true result means the weight has fallen back to its target, so the IK target is
        // dropped.
        if (easeTarget(ref LeftHandBlend, ref leftblendtarget, ref leftblendspeed))
        {
            LeftHandIK = null;
        }

        if (easeTarget(ref RightHandBlend, ref rightblendtarget, ref rightblendspeed))
        {
            RightHandIK = null;
        }

        if (useMaster && master != null)
        {
            // Retargeting runs before collision and IK so both act on the copied pose.
            Puppet.Retarget(ref _puppet, ref master._puppet, true);
            _puppet.Master = false;
        }

        CollisionTest();

        doIK();

        _puppet.Update();

        if (scaleTranslate)
        {
            Transform hip = _puppet.Bone(Limp.Hip);
            // Scales the hip's local position per axis. The controls are then resnapped, and
            // collision and IK run again on the scaled pose before the controls are applied.
            hip.localPosition = Vector3.Scale(hip.localPosition, TranslationScale);
            _puppet.SnapControl();


            CollisionTest();

            doIK();

            _puppet.ApplyControls();
        }

        _puppet.StorePose();
    }

    private void BlendPosition(Transform controller, Transform target, float blend)
    {
        controller.position = Vector3.Lerp(controller.position, target.position, blend);
        controller.rotation = Quaternion.Lerp(controller.rotation, target.rotation, blend);
    }

    /// <summary>
    /// Moves number towards target by speed per second. Example: target 1, speed 10, 60 fps adds
    /// about 0.17 per frame and reaches 1 after six frames. Overshooting either way sets speed to
    /// 0, which stops further easing, and the result is clamped to 0..1. Only an overshoot on the
    /// way down returns true.
    /// </summary>
    private bool easeTarget(ref float number, ref float target, ref float speed)
    {
        float newNumber = number;
        if (speed > 0)
        {
            if (newNumber < target)
            {
                newNumber += Time.deltaTime * speed;
                if (newNumber > target)
                {
                    speed = 0;
                }
            }
            else if (newNumber > target)
            {
                newNumber -= Time.deltaTime * speed;
                if (newNumber < target)
                {
                    speed = 0;
                    number = Mathf.Clamp01(newNumber);
                    return true;
                }
            }
        }
        number = Mathf.Clamp01(newNumber);
        return false;
    }



    public static Quaternion Redirect(Vector3 forward, Vector3 point)
    {
        Vector3 axis = Vector3.Cross(forward, point);
        // Rotation about the perpendicular axis that turns the forward direction onto point's
        // direction.
        return Quaternion.AngleAxis(Vector3.Angle(forward, point), axis);
    }

    private void TestCollisionWith(Transform arm, Transform handtrans, SphereCollider handsphere, SphereCollider[] colliders)
    {
        Vector3 startpos = handtrans.position;

        foreach (SphereCollider col in colliders)
        {
            Transform trans = col.transform;

            if (trans != handsphere.transform)
            {
                // Pushes the hand controller out of each sphere, skipping the hand's own sphere.
                ColliderTools.pushCollider(handtrans, handsphere, trans, col, 1f);
            }

        }

        Vector3 endpos = handtrans.position;
        if (startpos != endpos)
        {
            // Rotates the arm by the angle between the old and new hand directions, measured from
            // the arm's pivot, so the arm points at the pushed hand.
            Quaternion rot = Redirect(startpos - arm.position, endpos - arm.position);
            arm.rotation = rot * arm.rotation;

            Debug.DrawLine(arm.position, startpos, Color.magenta);
            Debug.DrawLine(arm.position, endpos, Color.yellow);
            Debug.DrawLine(startpos, endpos, Color.green);
        }
    }

    private bool TryGetSphere(Transform trans , out SphereCollider sphere)
    {
        // Only counts when the bone's first Collider is exactly a SphereCollider.
        if (trans.GetComponent<Collider>() != null && trans.GetComponent<Collider>().GetType() == typeof(SphereCollider))
        {
            sphere = (SphereCollider)trans.GetComponent<Collider>();
            return true;
        }
        else
        {
            sphere = null;
            return false;
        }
    }

    private void CollisionTest()
    {
        // Runs only while every live weight is at 1.
        if (avgBlend < 1.0f) return;

        if (allPuppets != null)
        {
            for (int i = 0; i < allPuppets.Length; i++)
            {
                if (allPuppets[i] != null)
                {
                    // The other puppet must be fully live too. The list includes this puppet,
                    // whose hip distance is 0, so its own spheres are tested as well, apart from
                    // the hand's own.
                    if (allPuppets[i].avgBlend >= 1.0f)
                    {
                        Transform mytrans = _puppet.Controllers[0];
                        Transform target = allPuppets[i]._puppet.Controllers[0];

                        float hipDist = (mytrans.position - target.position).magnitude;


                        // Only puppets whose first controllers are less than 2 units apart are
                        // tested.
                        if (hipDist < 2f)
                        {
                            SphereCollider[] colliders = allPuppets[i].getSpheres();
                            {
                                // A hand is pushed only while it is almost free of IK (blend below
                                // 0.1), so collision does not fight a grab.
                                if (leftSphere != null && LeftHandBlend < 0.1f)
                                {
                                    TestCollisionWith(_puppet.Controllers[5], _puppet.Controllers[6], leftSphere, colliders);
                                }

                                if (rightSphere != null && RightHandBlend < 0.1f)
                                {
                                    TestCollisionWith(_puppet.Controllers[3], _puppet.Controllers[4], rightSphere, colliders);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    private void doIK()
    {
        if (LeftHandIK != null)
        {
            // Clamping keeps the weight valid for the lerp.
            LeftHandBlend = Mathf.Clamp01(LeftHandBlend);

            BlendPosition(_puppet.Controllers[6], LeftHandIK, LeftHandBlend);
        }

        if (RightHandIK != null)
        {
            RightHandBlend = Mathf.Clamp01(RightHandBlend);

            BlendPosition(_puppet.Controllers[4], RightHandIK, RightHandBlend);
        }

    }

    public override void LateUpdate()
    {
        // While the puppet is partly live, the StartBlend offset and yaw are applied to the hip
        // before the pose is restored.
        if (LiveBlend < 1 && !scaleTranslate)
        {
            _puppet.Bones[(int)Limp.Hip].localPosition = (blendRotOffset * _puppet.Bones[(int)Limp.Hip].localPosition) + blendPosOffset;
            _puppet.Bones[(int)Limp.Hip].localRotation = blendRotOffset * _puppet.Bones[(int)Limp.Hip].localRotation;
        }

        // Mixes the stored live pose back in, using LiveBlend overall and the per-entry weights
        // from blendFloat.
        _puppet.RestorePose(LiveBlend, blendFloat);

        if (IKOverrideAnimation)
        {
            // Reapplies hand IK after animation has run so the hands stay on their targets.
            _puppet.SnapControl();
            doIK();
            _puppet.ApplyControls();
        }
    }
}
