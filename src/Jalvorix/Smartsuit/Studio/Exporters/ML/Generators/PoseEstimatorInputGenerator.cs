/*
 * Turns an actor's pose into feature rows for a pose estimator, either as a float array or as CSV
 * text. GetFrameInput reads the hips and six leg bones. It expresses their positions and forward
 * vectors in a frame that turns with the body's facing. It also measures frame-to-frame change
 * against forwards and angles kept in two dictionaries. Each call overwrites that stored state, so
 * calls must come once per frame, in order. AppendHeaderString writes column names in the same
 * order that AppendFrameString writes values.
 */
using System.Collections.Generic;
using System.Text;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters.ML.Generators
{
    public partial class PoseEstimatorInputGenerator
    {
        private readonly SmartsuitStudioActor actor;
        private readonly FilteredActor _filteredActor;

        /// <summary>
        /// The order here sets the column order in both the header and every frame row.
        /// </summary>
        private static readonly HumanBodyBones[] bonesOfInterest = new HumanBodyBones[]
        {
            HumanBodyBones.LeftUpperLeg,
            HumanBodyBones.LeftLowerLeg,
            HumanBodyBones.LeftFoot,
            HumanBodyBones.RightUpperLeg,
            HumanBodyBones.RightLowerLeg,
            HumanBodyBones.RightFoot,
        };

        private static int SensorsCount { get; } = 19;
        /// <summary>
        /// Three hip offset values, then 11 per bone (position 3, forward 3, forward offset 3,
        /// angle offset 1, acceleration 1). With six bones that is 3 + 6 * 11 = 69.
        /// </summary>
        public static int FrameInputSize { get; } = 3 + bonesOfInterest.Length * (3 + 3 + 3 + 1 + 1);

        /// <summary>
        /// Read only when GetFrameInput is called with resetForwardFirsttime true, so a call
        /// through AppendFrameString leaves it set.
        /// </summary>
        private bool firstTime = true;

        /// <summary>
        /// Keyed by bone transform and holding the values from the previous call, so the next call
        /// can compute a change.
        /// </summary>
        private readonly Dictionary<Transform, RotationOffset> previousForwards = new Dictionary<Transform, RotationOffset>();
        private readonly Dictionary<Transform, float> previousAngles = new Dictionary<Transform, float>();

        private struct RotationOffset
        {
            private readonly Vector3 direction;

            public RotationOffset(Vector3 direction)
            {
                this.direction = direction;
            }

            public Vector3 OffsetFrom(Vector3 otherDirection)
            {
                // Unity returns Euler angles in 0..360. Folding them to -180..180 makes a small
                // turn read as small: 350 becomes -10.
                var result = Quaternion.FromToRotation(direction, otherDirection).eulerAngles;
                if (result.x > 180)
                    result.x -= 360;
                if (result.y > 180)
                    result.y -= 360;
                if (result.z > 180)
                    result.z -= 360;

                return result;
            }

            public static implicit operator RotationOffset(Vector3 direction)
            {
                return new RotationOffset(direction);
            }
        }

        private struct AngleOffset
        {
            private readonly float angle;
        }

        public PoseEstimatorInputGenerator(SmartsuitStudioActor actor)
        {
            this.actor = actor;
            // Searched among the actor's children, and used only to reach the calibration
            // provider.
            _filteredActor = actor.GetComponentInChildrenPerformance<FilteredActor>();
        }

        public void AppendHeaderString(StringBuilder builder)
        {
            builder.Append("Timestamp,");
            builder.Append("hip_forward_offset_x,hip_forward_offset_y,hip_forward_offset_z,");
            foreach (var bone in bonesOfInterest)
            {
                builder.Append(bone.ToString()).Append("_position_x,");
                builder.Append(bone.ToString()).Append("_position_y,");
                builder.Append(bone.ToString()).Append("_position_z,");
                
                builder.Append(bone.ToString()).Append("_forward_x,");
                builder.Append(bone.ToString()).Append("_forward_y,");
                builder.Append(bone.ToString()).Append("_forward_z,");
                
                builder.Append(bone.ToString()).Append("_forward_offset_x,");
                builder.Append(bone.ToString()).Append("_forward_offset_y,");
                builder.Append(bone.ToString()).Append("_forward_offset_z,");
                
                builder.Append(bone.ToString()).Append("_angle_offset,");
                
                builder.Append(bone.ToString()).Append("_acceleration,");
            }
            // Drops the trailing comma left by the last column before ending the line.
            --builder.Length;
            builder.Append("\n");
        }

        public void AppendFrameString(float time, StringBuilder builder)
        {
            builder.Append(time - 100).Append(",");
            // Passing false skips the hip reseeding, so a running export keeps its hip history.
            foreach (var value in GetFrameInput(resetForwardFirsttime:false))
            {
                builder.Append(value).Append(",");
            }
            --builder.Length;
            builder.Append("\n");
        }

        public float[] GetFrameInput(bool resetForwardFirsttime = true)
        {
            var result = new float[FrameInputSize];
            var resultIndex = 0;

            var hip = actor.Bone(HumanBodyBones.Hips);
            var forwardBoneIndex = 0;

            // A later call with the default argument reseeds the hip once. That makes its hip
            // offset zero, because the stored and current forwards are the same vector.
            if (resetForwardFirsttime && firstTime)
            {
                firstTime = false;
                previousForwards[hip] = hip.forward;
            }
                
            var hipsForwardOffset = Vector3.zero;
            if (previousForwards.ContainsKey(hip))
            {
                hipsForwardOffset = previousForwards[hip].OffsetFrom(hip.forward);
            }
            
            result[resultIndex++] = hipsForwardOffset.x;
            result[resultIndex++] = hipsForwardOffset.y;
            result[resultIndex++] = hipsForwardOffset.z;

            previousForwards[hip] = hip.forward; //we must update them after we get their offset
            
            foreach (var bone in bonesOfInterest)
            {
                var child = actor.Bone(bone);
                // A bone seen for the first time is seeded with its current forward and angle. Its
                // offsets on that call come out zero.
                if (!previousForwards.ContainsKey(child))
                {
                    previousForwards.Add(child, child.forward);
                    previousAngles.Add(child,AngleFromParentToChild(child));
                }

                // Looks along the flattened torso normal with world up. Positions and forwards
                // below are measured relative to where the body faces, not to world axes.
                var bodyRotation = Quaternion.LookRotation(GetBodyForward(), Vector3.up);
                var bonePos = NormalizePoint(child, bodyRotation);
                result[resultIndex++] = bonePos.x;
                result[resultIndex++] = bonePos.y;
                result[resultIndex++] = bonePos.z;
                
                var boneForward = NormalizeForward(child, bodyRotation);
                result[resultIndex++] = boneForward.x;
                result[resultIndex++] = boneForward.y;
                result[resultIndex++] = boneForward.z;

                var calibration = GetSensorCalibration(bone);
                var rawSensor = GetSensor(bone);
                var gyro = ReferenceSpace.NED2Unity(rawSensor.gyro);

                var forwardOffset = previousForwards[child].OffsetFrom(child.forward);
                // Absolute values keep only how much the forward turned on each axis, not the
                // direction of the turn.
                result[resultIndex++] = Mathf.Abs(forwardOffset.x);
                result[resultIndex++] = Mathf.Abs(forwardOffset.y);
                result[resultIndex++] = Mathf.Abs(forwardOffset.z);
                
                previousForwards[child] = child.forward;
                
                var angle  = AngleFromParentToChild(child);
                var angleOffset = angle - previousAngles[child];
                previousAngles[child] = angle;
                
                result[resultIndex++] = Mathf.Abs(angleOffset);
                
                // Magnitude does not change under rotation, so the raw sensor vector is used
                // without a NED-to-Unity conversion.
                result[resultIndex++] = rawSensor.acceleration.magnitude;

                forwardBoneIndex++;
            }

            return result;
        }

        private static float AngleFromParentToChild(Transform child)
        {
            // Uses the bone's first child transform as its end point. A bone with no children
            // would make GetChild(0) fail.
            return AngleFromParentToChild(child.parent, child, child.GetChild(0));
        }
        
        private static float AngleFromParentToChild(Transform parent, Transform child, Transform childEnd)
        {
            var v1 = (child.position - parent.position).normalized;
            var v2 = (childEnd.position - parent.position).normalized;
            
            // Angle in degrees, 0..180, at the parent joint between the child and the child's end.
            // A straight limb gives 0; bending the joint raises it.
            return Vector3.Angle(v1, v2);
        }
        
        private Vector3 GetBodyForward()
        {
            var neck = actor.Bone(HumanBodyBones.Neck).position;
            var leftUpperLeg = actor.Bone(HumanBodyBones.LeftUpperLeg).position;
            var rightUpperLeg = actor.Bone(HumanBodyBones.RightUpperLeg).position;
            // The vectors from the neck to each upper leg span the torso plane. Their cross
            // product is its normal, and right-then-left operand order picks which side it points
            // to.
            var bodyPlaneNormalVector = Vector3.Cross(rightUpperLeg - neck, leftUpperLeg - neck);
            // Flattening keeps facing purely horizontal. A torso lying flat would leave a
            // near-zero vector here.
            bodyPlaneNormalVector.y = 0; 
            return bodyPlaneNormalVector.normalized;
        }

        private Vector3 NormalizePoint(Transform bone, Quaternion forward)
        {
            var bonePosition = bone.position;
            var hipPosition = actor.Bone(HumanBodyBones.Hips).position;

            var point = bonePosition - hipPosition;
            // Undoing the body rotation maps the hip-relative offset into body space, so a point
            // straight ahead of the body has positive z.
            point = Quaternion.Inverse(forward) * point;
            return point;
        }

        private Vector3 NormalizeForward(Transform bone, Quaternion forward)
        {
            var boneForward = bone.forward;
            return Quaternion.Inverse(forward) * boneForward;
        }

        private BodyCalibration.SensorCalibration GetSensorCalibration(HumanBodyBones bone)
        {
            // Takes the first filter's calibration, indexed by the HumanBodyBones value cast to
            // int.
            return _filteredActor.GetFilterAtIndex(0).GetFilterWithSupport<ICalibrationProvider>().Calibration.calibrations[(int)bone];
        }

        /// <summary>
        /// The raw sensor of the actor's current frame at the same index as its calibration.
        /// </summary>
        private MCU GetSensor(HumanBodyBones bone)
        {
            return actor.CurrentState.sensors[(int)bone];
        }
    }
}
