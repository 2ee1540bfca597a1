/*
 * Calibrates suit sensors against a T-pose, then drives the actor's bone rotations from those
 * sensors on each frame. MakeSensorOffsets runs when setPose is raised, either by OnLiveActorReset
 * or by autopose during the first _straightTime. It poses the actor, estimates a heading from the
 * pelvis sensors, and stores per-sensor offsets plus a world rotation that undoes that heading.
 * AfterFrame multiplies each sensor rotation by its offset, averages sensors that share the hips
 * or chest, fills two in-between bones, and writes the results to the bones cached in Start. After
 * each calibration, blend ramps from the previous offsets and world to the new ones over 100
 * frames.
 */
using System;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [System.Serializable]
    public class StraightFilter : Filter
    {
        [FilterParam(Title = "Straight Time")]
        public float _straightTime;
        Frame lastframe;

        [FilterParam(Title = "Auto pose")]
        public bool autopose = false;

        [FilterParam(Title = "Use World Rotation")]
        public bool useWorld = false;

        bool setPose = false;

        /// <summary>
        /// Per-sensor rotations, indexed like frame.sensors, that map a raw sensor rotation onto
        /// its bone's calibrated rotation.
        /// </summary>
        public Quaternion[] rotationOffsets;
        /// <summary>
        /// Offsets in force before the last calibration. AfterFrame blends from these to
        /// rotationOffsets.
        /// </summary>
        Quaternion[] prerotationOffsets;

        float blend = 0; // use to blend across pose changes

        public Quaternion world = Quaternion.identity;
        Quaternion preworld = Quaternion.identity;

        Frame previousFrame;

        public Vector3 StartingPosition;

        Quaternion[] previousRotations;

        Transform[] Bones;

        /// <summary>
        /// Smoothed per-bone axes built in AfterFrame from frame-to-frame rotation changes.
        /// </summary>
        Vector3[] axises = new Vector3[30];

        public Quaternion GetWorld()
        {
            if (useWorld)
                return world;
            return Quaternion.identity;
        }

        public override bool HasGizmo
        {
            get
            {
                return true;
            }
        }

        public override Color GetCurveColor(int i)
        {
            return Color.green;
        }

        public override bool IsPreprocessable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Recalibration is deferred to the next AfterFrame, where a current frame is available.
        /// </summary>
        public override void OnLiveActorReset()
        {
            Debug.Log(FilteredActor.name + " : Resets Straight Filter");
            setPose = true;
            ShowGizmo = true;
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            // Frames flagged isRunningBodyModel are skipped entirely, so bones, blend and
            // lastframe stay as they were.
            if (frame.isRunningBodyModel)
                return;

            lastframe = frame;

            // blend grows by 0.01 per frame, so a transition takes 100 frames. Each calibration
            // restarts it at 0.
            blend = Mathf.Clamp01(blend + 0.01f);
            // With autopose on, every frame before _straightTime recalibrates, which also holds
            // blend at 0 until that time has passed.
            if (time < _straightTime && autopose)
            {
                setPose = true;
                
            }

            if (setPose)
            {
                MakeSensorOffsets(ref frame);
                blend = 0;
                setPose = false;
            }

            // Keeps prerotationOffsets the same length as rotationOffsets, for example after
            // rotationOffsets was assigned from outside.
            if (rotationOffsets != null && (prerotationOffsets == null || prerotationOffsets.Length != rotationOffsets.Length))
                prerotationOffsets = (Quaternion[])rotationOffsets.Clone();

            // Driving the bones needs Start to have run and offsets sized for this frame.
            // Otherwise the else branch allocates identity arrays, and bones are driven from the
            // next frame on.
            if (Bones != null && rotationOffsets != null && rotationOffsets.Length == frame.Size)
            {
                Quaternion[] rotations = new Quaternion[Bones.Length];
                
                int hipCount =0;
                int neckCount = 0;
                for (int i = 0; i < frame.sensors.Length; i++)
                {
                    int index = Smartsuit.boneIndexforAddr(frame.sensors[i].addr);
                    Quaternion q = frame.sensors[i].UnityQuaternion * Quaternion.Lerp(prerotationOffsets[i], rotationOffsets[i], blend);
                
                    if (index < Bones.Length)
                    {
                        if (index == (int)HumanBodyBones.Hips)
                        {
                            hipCount++;
                            // Weighting the nth sensor on the same bone by 1/n keeps a running
                            // average. The second hip sensor is blended at 0.5 and a third at 1/3.
                            if (hipCount > 1)
                                q = Quaternion.Lerp(rotations[index], q, 1f/hipCount);
                        }
                        if (index == (int)HumanBodyBones.Chest)
                        {
                            neckCount++;
                            if (neckCount > 1)
                                q = Quaternion.Lerp(rotations[index], q, 1f/neckCount);
                        }

                        rotations[index] = q;
                    }
                }

                // create extra non-sensor derived bones here
                rotations[7] = Quaternion.Lerp(rotations[0] * Quaternion.Euler(0, 0, 180), rotations[8], 0.5f);
                // Neck (9) is halfway between Chest (8) and Head (10). Spine (7), set on the
                // previous line, is halfway between Chest and the hips rotation turned 180 degrees
                // about z.
                rotations[9] = Quaternion.Lerp(rotations[8], rotations[10], 0.5f);

                // During a transition, the world rotation also moves from its value before the
                // last calibration to the new one.
                Quaternion worldrot = useWorld ? Quaternion.Lerp(preworld, world, blend) : Quaternion.identity;

                for (int i = 0; i < rotations.Length; i++)
                {
                    if (Bones[i] != null)
                        Bones[i].rotation = worldrot * rotations[i];
                }

                if (previousRotations != null && previousRotations.Length == rotations.Length)
                {
                    for (int i = 0; i < rotations.Length; i++)
                    {
                        // The frame-to-frame rotation change applied to the up axis. Its cross
                        // product with up, rotated to world, is smoothed into axises with weight
                        // 0.1.
                        Vector3 axis = (rotations[i] * (Quaternion.Inverse(previousRotations[i]) * Vector3.up));
                        Vector3 ax = worldrot * Vector3.Cross(axis, Vector3.up);
                        Vector3 axi = worldrot * Vector3.Cross(rotations[i]*Vector3.up, previousRotations[i] * Vector3.up);
                        axises[i] = Vector3.Lerp(axises[i], ax, 0.1f);
                    }
                }
                // rotations is a fresh array each frame, so keeping the reference is enough.
                previousRotations = rotations;

            }
            else
            {
                // Reached when bones or offsets aren't ready. A zero-size frame allocates nothing.
                if (frame.Size > 0)
                {
                    rotationOffsets = Quatarray(frame.Size);
                    prerotationOffsets = Quatarray(frame.Size);

                    previousRotations = Quatarray(frame.Size);
                    ResetOffsets();
                }
            }
            FilteredActor.Actor.SetPostureChanged();
            myUpdate();
            previousFrame = frame;
        }

        protected override void Start()
        {
            // Caches HumanBodyBones 0 to 20. Sensors that map to a higher index are skipped in
            // AfterFrame and MakeSensorOffsets.
            Bones = new Transform[21];
            for (int i = 0; i < Bones.Length; i++)
            {
                Bones[i] = FilteredActor.Actor.Bone((HumanBodyBones)i);
            }
        }


        Quaternion[] Quatarray(int count)
        {
            Quaternion[] arr = new Quaternion[count];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = Quaternion.identity;
            }

            return arr;
        }

        public void MakeSensorOffsets(ref Frame frame)
        {
            if (rotationOffsets == null || rotationOffsets.Length != frame.Size)
            {
                rotationOffsets = Quatarray(frame.Size);
            }

            if (prerotationOffsets == null || prerotationOffsets.Length != frame.Size)
            {
                prerotationOffsets = Quatarray(frame.Size);
            }

            
            // The offsets below are measured against the avatar's T-pose bone rotations, so the
            // pose must be applied first.
            FilteredActor.Actor.AssumeTPose(); // Calibrate avatar to T-pose

            StartingPosition = FilteredActor.Actor.Bone(HumanBodyBones.Hips).position;
            // lUpLeg and rUpLeg hold the upper arm bones, which are turned to match the averaged
            // sensor directions below.
            Transform lUpLeg = FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperArm);
            Transform rUpLeg = FilteredActor.Actor.Bone(HumanBodyBones.RightUpperArm);

            Vector3 forwardSum = Vector3.zero;

            Vector3 lLeggside = Vector3.zero;
            Vector3 rLeggside = Vector3.zero;

            Vector3 hipsdown = new Vector3(0, -1, 0); 

            int orientationCount = 0;
            int leftCount = 0;
            int rightCount = 0;

            // Pelvis sensors add their forward axis to the heading estimate. Each sh sensor group
            // adds its rotated down axis to its side's vector.
            for (int i = 0; i < rotationOffsets.Length; i++)
            {
                Byte addr = frame.sensors[i].addr;

                // punish axialignment of hips sensors with negative z 
                if (addr == (Byte)Smartsuit.SmartsuitSensorAddr.pelvis || addr == (Byte)Smartsuit.SmartsuitSensorAddr.pelvis_
                    || addr == (Byte)Smartsuit.SmartsuitSensorAddr.pelvis2 || addr == (Byte)Smartsuit.SmartsuitSensorAddr.pelvis2_)
                {
                    orientationCount++;
                    forwardSum += frame.sensors[i].UnityQuaternion * Vector3.forward;
                }

                if (
                    addr == (Byte)Smartsuit.SmartsuitSensorAddr.l_sh1
                    || addr == (Byte)Smartsuit.SmartsuitSensorAddr.l_sh_
                    || addr == (Byte)Smartsuit.SmartsuitSensorAddr.l_sh2_)
                {
                    leftCount++;
                    lLeggside += frame.sensors[i].UnityQuaternion * hipsdown;
                }
                if (
                    addr == (Byte)Smartsuit.SmartsuitSensorAddr.r_sh1
                    || addr == (Byte)Smartsuit.SmartsuitSensorAddr.r_sh_
                    || addr == (Byte)Smartsuit.SmartsuitSensorAddr.r_sh2_)
                {
                    rightCount++;
                    rLeggside += frame.sensors[i].UnityQuaternion * hipsdown;
                }

            }

            // sum up average lat axis across many sensors
            forwardSum.y = 0;
            // Dropping y before normalizing gives a ground-plane heading. For example, sums of
            // (1,0.2,0) and (1,-0.2,0) give (1,0,0).
            forwardSum.Normalize();

            // calculate and store rotation matching unity axis up and average of lat in ground plane
            Quaternion r = Quaternion.LookRotation(forwardSum, Vector3.up);


            //calculate relative rotation from new world to old world
            preworld = world;
            // The previous world is kept so AfterFrame can blend toward the new one.
            world = Quaternion.Inverse(r);

            //orthogonalize relative to hips forward xaxis so that hip sensor angle does not affect limb rotations
            Vector3.OrthoNormalize(ref forwardSum, ref lLeggside);
            Vector3.OrthoNormalize(ref forwardSum, ref rLeggside);

            // Turns each upper arm bone so its side direction points along the matching sensor
            // vector, expressed in the de-headed frame.
            lUpLeg.rotation = Quaternion.FromToRotation(Vector3.left, world * lLeggside) * lUpLeg.rotation;
            rUpLeg.rotation = Quaternion.FromToRotation(Vector3.right, world * rLeggside) * rUpLeg.rotation;

            //iterate all sensors and calculate neccesary offset
            for (int i = 0; i < rotationOffsets.Length; i++)
            {
                // Saving the old offset first lets AfterFrame blend away from it.
                prerotationOffsets[i] = rotationOffsets[i];

                int index = Smartsuit.boneIndexforAddr(frame.sensors[i].addr);
                if (index < Bones.Length && Bones[index] != null)
                {
                    // With useWorld on, AfterFrame produces world * sensor * offset = Inverse(r) *
                    // r * bone = bone, so in this pose each driven bone keeps its T-pose rotation.
                    rotationOffsets[i] = Quaternion.Inverse(frame.sensors[i].UnityQuaternion) * r * Bones[index].rotation;
                }
                else
                {
                    rotationOffsets[i] = Quaternion.identity;
                }
            }// foreach sensor
        }// function

        void myUpdate()
        {
            if (Bones == null)
                return;

            for (int i = 0; i < lastframe.Size; i++)
            {
                int index = Smartsuit.boneIndexforAddr(lastframe.sensors[i].addr);
                if (index >= Bones.Length)
                    continue;
                Vector3 p = Bones[index].position;
                Vector3 t = lastframe.sensors[i].magnetometer * 0.1f;
            }
        }

        public override bool ResetCurves()
        {
            base.ResetCurves();
            ResetOffsets();
            return true;
        }

        /// <summary>
        /// Only rotationOffsets and previousRotations return to identity. prerotationOffsets and
        /// world keep their values.
        /// </summary>
        void ResetOffsets()
        {
            Debug.Log("Resetting offsets for straight filter");
            // Each array is reset over its own length, since they may differ in size.
            for (int i = 0; rotationOffsets != null && i < rotationOffsets.Length; i++)
            {
                rotationOffsets[i] = Quaternion.identity;
            }
            for (int i = 0; previousRotations != null && i < previousRotations.Length; i++)
            {
                previousRotations[i] = Quaternion.identity;
            }
        }
    }
}
