using System;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Two-bone IK chain Root -&gt; Bone1 -&gt; Bone2 -&gt; BoneEnd, each the direct parent of the
    /// next. It rotates Bone1 and Bone2 so BoneEnd reaches a point.
    /// </summary>
    [Serializable]
    public class IKLimp
    {
        public string name;
        private Transform Root;
        private Transform Bone1;
        private Transform Bone2;
        public Transform BoneEnd;
        public Transform Target;
        public Transform UpNode;
        public float AngleRoll = 0; //value in degrees
        public bool DoNotAllowFlip = false;

        /// <summary>
        /// Aim and hinge are kept in Root's local space, so they turn with Root when it rotates
        /// after Initiate.
        /// </summary>
        Vector3 _initaim;
        Vector3 _inithinge;
        float _length;

        /// <summary>
        /// These are overwritten by init and again on every Solve. The 1.0 values only hold before
        /// that.
        /// </summary>
        private float LengthofOne = 1.0f;
        private float LengthofTwo = 1.0f;

        bool _initiated = false;

        Quaternion Bone1Orientation;
        Quaternion Bone2Orientation;
        Vector3 upnodeDirection;

        public bool isInitiated
        {
            get
            {
                return _initiated;
            }
        }


        public IKLimp()
        {
            _initiated = false;
        }

        private IKLimp(Transform socket, Transform innerbone, Transform outerbone, Transform endBone)
        {
            Root = socket;
            Bone1 = innerbone;
            Bone2 = outerbone;
            BoneEnd = endBone;
            Initiate();
        }

        public Transform RootBone
        {
            get
            {
                return Root;
            }
            set
            {
                Root = value;
            }
        }

        public Transform FirstBone
        {
            get
            {
                return Bone1;
            }
            set
            {
                Bone1 = value;
            }
        }

        public Transform SecondBone
        {
            get
            {
                return Bone2;
            }
            set
            {
                Bone2 = value;
            }
        }

        /// <summary>
        /// I don't recommend this, but this is here for people who prefer to 
        /// construct their segment piece by piece.
        /// Note: array will be constructed upwards from first pair untill last pair,
        /// regardless of how the original forward/child pair was set.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="endBone"></param>
        public IKLimp(string Name, Transform endBone)
        {
            name = Name;
            if (setEndBone(endBone))
            {
                Initiate();
            }
        }

        public IKLimp(Transform endBone)
        {
            if (setEndBone(endBone))
            {
                Initiate();
            }
        }

        /// <summary>
        /// This just immediately constructs the hierarchy all the way to the top,
        /// using the paring of each item and parent. Assumes the acyclic bone structure is preset.
        /// Note that all other functions are effectively turned off when this function fails.
        /// To get it back on, rerun this function.
        /// </summary>
        /// <param name="endBone">The end of the bone structure.</param>
        /// <returns></returns>
        public bool setEndBone(Transform endBone)
        {
            if (endBone == null)
                return false;

            BoneEnd = endBone;

            if (BoneEnd.parent != null)
            {
                Bone2 = BoneEnd.parent;
            }
            else
            {
                return false;
            }


            if (Bone2.parent != null)
            {
                Bone1 = Bone2.parent;
            }
            else
            {
                return false;
            }

            if (Bone1.parent != null)
            {
                Root = Bone1.parent;

            }
            else
            {
                return false;
            }

            return true;
        }

        public void Initiate()
        {
            _initiated = init();
        }

        private bool init()
        {
            if (BoneEnd == null)
            {
                return false;
            }

            // The only thing we need to be provided is the BoneEnd.
            // Normally structured with acyclic chain.
            if (Bone1 == null || Bone2 == null)
            {
                if (!setEndBone(BoneEnd))
                {
                    MLDebug.Log("IKLimp: bones are missing.");
                    return false;
                }
            }

            // Only Bone1 -> Bone2 -> BoneEnd is checked. Root is not required to be Bone1's
            // parent.
            if (Bone1 != Bone2.parent)
            {
                MLDebug.Log("IKLimp: hierachy failed 1/2");
                return false;
            }
            LengthofOne = (Bone2.position - Bone1.position).magnitude;

            if (Bone2 != BoneEnd.parent)
            {
                MLDebug.Log("IKLimp: hierachy failed 2/2");
                return false;
            }
            LengthofTwo = (BoneEnd.position - Bone2.position).magnitude;

            Vector3 currentForwardFirst = Bone2.position - Bone1.position;
            Vector3 currentForwardSecond = BoneEnd.position - Bone2.position;


            // This is the normal of the plane the limb bends in. If the limb is perfectly straight
            // at Initiate it is zero, and no bend side can be read from the pose.
            Vector3 UpDirection = -Vector3.Cross(currentForwardFirst, currentForwardSecond);
            Vector3 currentForwardSum = BoneEnd.position - Bone1.position;

            _initaim = Root.InverseTransformDirection(currentForwardSum);
            // The rest hinge lies in the bend plane, perpendicular to the Bone1-to-BoneEnd line.
            _inithinge = Root.InverseTransformDirection(Vector3.Cross(UpDirection, currentForwardSum));

            Quaternion b1_up = Quaternion.Inverse(Bone1.rotation);
            Quaternion b2_up = Quaternion.Inverse(Bone2.rotation);
            Quaternion b1_hing_up = Quaternion.LookRotation(currentForwardFirst, UpDirection);
            Quaternion b2_hing_up = Quaternion.LookRotation(currentForwardSecond, UpDirection);

            // This equals Inverse(b1_hing_up) * Bone1.rotation. So LookRotation(dir, up) *
            // Bone1Orientation in Solve gives back the rest rotation when fed the rest directions.
            Bone1Orientation = Quaternion.Inverse(b1_up * b1_hing_up);
            Bone2Orientation = Quaternion.Inverse(b2_up * b2_hing_up);

            return true;
        }

        private static Vector3 giveMeAngles(Vector3 lengths)
        {
            return giveMeAngles(lengths.x, lengths.y, lengths.z);
        }


        /// <summary>
        /// Give a triangle (as 3 lengths), will return 3 angles, corrisponding with dA, dB and dC.
        /// e.g. (3,4,5)->(36.87,53.13,90)
        /// dA ww opposite of dAngleA (angle A) etc.
        /// </summary>
        /// <param name="dA"></param>
        /// <param name="dB"></param>
        /// <param name="dC"></param>
        /// <returns></returns>
        private static Vector3 giveMeAngles(float dA, float dB, float dC)
        {
            // Target out of reach: the angle opposite dA is 180 and the limb goes fully straight.
            // E.g. (10, 4, 5) gives (180, 0, 0).
            if (dB + dC < dA)
            {
                return new Vector3(180.0f, 0, 0);
            }
            // Target closer than the two lengths can fold to. The angle opposite the longer side
            // becomes 180.
            if (Mathf.Abs(dC - dB) > dA)
            {
                if (dC < dB)
                {
                    return new Vector3(0, 180.0f, 0);
                }
                return new Vector3(0, 0, 180.0f);
            }

            float dA1 = angleof(dA, dB, dC);
            float dA2 = angleof(dB, dA, dC);
            float dA3 = 180.0f - dA1 - dA2;

            return new Vector3(dA1, dA2, dA3);
        }
        private static float angleof(float A, float B, float C)
        {
            // Law of cosines, in degrees. B and C must be non-zero lengths.
            return Mathf.Rad2Deg * Mathf.Acos((B * B + C * C - A * A) / (2.0f * B * C));
        }

        /// <summary>
        /// Generates a vector perpendicular to the x-axis.
        /// Vectors rotation is determined by degree.
        /// </summary>
        /// <param name="angle">Rotation of the vector</param>
        /// <returns></returns>
        private static Vector3 VectorSpin(float angle)
        {
            float rad = angle * Mathf.Deg2Rad;
            return new Vector3(0, Mathf.Cos(rad), Mathf.Sin(rad));
        }

        /// <summary>
        /// Uses property "Target" and property "UpNode" to position Bone1(and thus Bone2, and thus BoneEnd).
        /// Will account for "AngleRoll".
        /// </summary>
        public void Solve()
        {
            // With an UpNode, that node acts as the pole and AngleRoll is ignored.
            if (isInitiated == false)
            {
                MLDebug.Log("IKLimp not initiated, solve failed.");
                return; //we cannot work if there is an initiation error.
            }
            if (Target == null)
                return;

            if (UpNode != null)
            {
                Solve(Target.position, UpNode.position, true);
            }
            else
            {
                Solve(Target.position, Vector3.zero, false, AngleRoll);
            }
        }

        /// <summary>
        /// Will position Bone1 towards Hand, including Bone2 and BoneEnd.
        /// Requires a degree for RollAngle, coresponding to wing roll.
        /// Yes we could skip this using quaternion trickery. - See aiming checkbox on the segment, it uses that function. (come on, you gotta have heard of quaternion aiming)
        /// </summary>
        /// <param name="hand">Determines BoneEnd position</param>
        /// <param name="rollAngle">Determines specific orientation of hinge</param>
        public void Solve(Vector3 hand, float rollAngle)
        {
            Solve(hand, Vector3.zero, false, rollAngle);
        }

        /// <summary>
        /// This function will bend Bone1 and Bone2 towards hand,
        /// by checking it againts the inital hinge, and apply the triangle theorm.
        /// </summary>
        public void Solve(Vector3 hand, Vector3 elbow, bool useTarget = true, float rollAngle = 0)
        {
            if (!isInitiated)
                return;  //we cannot work if there is an initiation error.

            // Despite the name, this runs from Bone1 to the target.
            Vector3 wrist = hand - Bone1.position;
            float dLineHand = wrist.magnitude;

            // Lengths are read again on every solve, so bones that were scaled or moved since
            // Initiate are picked up.
            LengthofOne = (Bone2.position - Bone1.position).magnitude;
            LengthofTwo = (BoneEnd.position - Bone2.position).magnitude;

            // x is the angle at Bone2 (opposite the Bone1-to-target line), y the angle at the
            // target, z the angle at Bone1. E.g. lengths 3 and 4 with the target at 5 give 90 at
            // Bone2 and 53.13 at Bone1.
            Vector3 dAngle = giveMeAngles(dLineHand, LengthofOne, LengthofTwo);

            Vector3 currentForwardSum = Root.rotation * _initaim;

            if (useTarget)
            {
                upnodeDirection = elbow - Bone1.position;
            }
            else
            {
                // With no pole, the rest hinge is turned by the smallest rotation that takes the
                // rest aim onto the current wrist line. It is then rolled rollAngle degrees about
                // that line.
                Vector3 wristCrossAim = Vector3.Cross(currentForwardSum, wrist);
                Quaternion alignHingeDownProperly = Quaternion.AngleAxis(Vector3.Angle(currentForwardSum, wrist), wristCrossAim);

                Vector3 hingeWorldPosition = (Root.rotation * _inithinge);

                upnodeDirection = (Quaternion.AngleAxis(rollAngle, wrist) * alignHingeDownProperly) * hingeWorldPosition;

            }

            // This is the rotation axis, perpendicular to the bend plane and used as "up" for both
            // bones.
            Vector3 roll_hinge_direction = Vector3.Cross(wrist, upnodeDirection);

            Vector3 inithingeWorld = Root.rotation * _inithinge;

            //Fall back to the initial hinge when the wrist and the up direction are parallel.
            if (roll_hinge_direction == Vector3.zero)
            {
                roll_hinge_direction = inithingeWorld;
            }

            Vector3 theHingeWorld = Vector3.Cross(roll_hinge_direction, wrist);
            // Keeps the elbow on the same side as the rest pose by flipping the axis whenever the
            // new hinge points away from the initial one.
            if (DoNotAllowFlip == true)
            {
                //otherwise if we want it to be free to move around, we ignore this and let the heavy swing around.

                //If the dot product of the inithinge and theHingeWorld result in a negative, we flip direction.
                if (Vector3.Dot(theHingeWorld, inithingeWorld) < 0)
                {
                    roll_hinge_direction = -roll_hinge_direction;
                }
            }


            //Apply to bones.
            Quaternion theNeckAim = Quaternion.AngleAxis(dAngle.z, roll_hinge_direction);
            Quaternion theJointAim = Quaternion.AngleAxis(dAngle.x, roll_hinge_direction);
            Vector3 neckAimOrintation = theNeckAim * wrist;
            Vector3 headAimOrintation = theJointAim * -neckAimOrintation;

            // The stored orientation maps the look frame onto each bone's own axes.
            Bone1.rotation = Quaternion.LookRotation(neckAimOrintation, roll_hinge_direction) * Bone1Orientation;
            Bone2.rotation = Quaternion.LookRotation(headAimOrintation, roll_hinge_direction) * Bone2Orientation;
        }

    }

}
