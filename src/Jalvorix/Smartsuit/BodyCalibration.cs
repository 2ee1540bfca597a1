using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Assertions;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// A struct, so each copy holds its own field values; a method called on a copy changes only
    /// that copy's fields, not the original's.
    /// </summary>
    [Serializable]
    public struct BodyCalibration
    {
        /// <summary>
        /// The fields marked NonSerialized are scene references and the init flag; after
        /// deserialization they hold defaults until Init is run again.
        /// </summary>
        [NonSerialized]
        internal SmartsuitActor Actor;
        [NonSerialized]
        internal Transform[] Bones;
        [NonSerialized]
        internal Transform[] IMUtransforms;
        [NonSerialized]
        internal Transform Heel;
        [NonSerialized]
        internal bool initialized;
        /// <summary>
        /// Balance helper that supplies the centre-of-mass and gravity target used by Center and
        /// the CenterOfMass methods; the constructor and Init both build and start a fresh one.
        /// </summary>
        BalancedAvatar bavatar;
        /// <summary>
        /// One entry per sensor, in the same order as frame.sensors, so calibrations[i] always
        /// pairs with frame.sensors[i]; SetReference and ForceWorldAlignement reallocate it
        /// whenever its length differs from frame.Size.
        /// </summary>
        public SensorCalibration[] calibrations;
        /// <summary>
        /// One stored frame per Pose value, indexed by the enum's integer value, so its length is
        /// Floor_pose + 1 = 3.
        /// </summary>
        Frame[] ReferencePose;
        /// <summary>
        /// Inverse of the estimated body heading; MakeRotationOffsets folds its inverse into each
        /// offset and Apply multiplies it back onto every bone rotation.
        /// </summary>
        public Quaternion world;
        /// <summary>
        /// Hips position captured during SetReference after centring; Apply writes it back to the
        /// hips at the end of every call.
        /// </summary>
        [StudioSerializable]
        public UnityEngine.Vector3 position;
        /// <summary>
        /// Set by MakeRotationOffsets and cleared by ResetOffsets; Init leaves the existing offsets
        /// alone when it is true.
        /// </summary>
        public bool hasOffsets;
        /// <summary>
        /// Angle in degrees that LeanBody turns both thighs by about the world left axis.
        /// </summary>
        public float lean;
        public bool debugmode;
        public bool SpineUseShoulders;
        /// <summary>
        /// 1 when the Chest bone's parent is the Spine bone, 2 otherwise; Apply uses it to decide
        /// how many spine bones are blended between the lower and upper trunk.
        /// </summary>
        public int moreSpines;
        public LimitSettings limitsettings;
        //For keeping track of sensors
        int[] IndexAddressMap;

        /// <summary>
        /// Per-sensor calibration: a yaw correction (HeadingOffset) applied before the sensor
        /// quaternion and a rotation offset applied after it, so a calibrated rotation is World *
        /// sensor * rotationOffset.
        /// </summary>
        public struct SensorCalibration
        {
            /// <summary>
            /// Sensor address copied from the frame in MakeRotationOffsets; until then every entry
            /// holds 0.
            /// </summary>
            public int Addr;
            /// <summary>
            /// Right-multiplied onto the heading-corrected sensor rotation to turn it into the
            /// bone's rotation relative to the world heading.
            /// </summary>
            public Quaternion rotationOffset;
            /// <summary>
            /// Reference rotation taken from ReferenceSpace.SmartsuitTpose for this sensor's bone,
            /// identity when the bone index is outside that pose; NormalizeBodyFrame2 measures
            /// orientation relative to it.
            /// </summary>
            public Quaternion initialRotation;
            /// <summary>
            /// The world forward direction captured in MakeRotationOffsets, expressed in this
            /// sensor's calibrated frame, so rotating it by the calibrated rotation gives the
            /// current body forward.
            /// </summary>
            public Vector3 forward;
            /// <summary>
            /// World up captured the same way as forward, in the sensor's calibrated frame.
            /// </summary>
            public Vector3 up;
            /// <summary>
            /// Yaw correction in degrees about world Y, applied as a left multiplication through
            /// World.
            /// </summary>
            public float HeadingOffset;
            /// <summary>
            /// Set to 1 on any frame flagged with magnetic interference and lowered by 0.01 per
            /// clean Apply, clamped to 0..1, so 100 clean frames bring it from 1 back to 0.
            /// </summary>
            public float magneticCooldown;
            /// <summary>
            /// Target rotation for ApplyError; MakeRotationOffsets starts it equal to
            /// rotationOffset and ResetOffsets sets it to identity.
            /// </summary>
            public Quaternion error;


            /// <summary>
            /// Yaw-only rotation by HeadingOffset degrees; InverseWorld undoes it.
            /// </summary>
            public Quaternion World => Quaternion.Euler(0, HeadingOffset, 0);
            public Quaternion InverseWorld => Quaternion.Euler(0, -HeadingOffset, 0);
            /// <summary>
            /// For forward (0,0,1) and up (0,1,0) the cross product is (-1,0,0), which is
            /// Vector3.left.
            /// </summary>
            public Vector3 Left => Vector3.Cross(forward, up);

            /// <summary>
            /// Heading angle difference between the corrected and current values
            /// </summary>
            /// <param name="current">uncorrected quaternion</param>
            /// <param name="corrected">corrected quaternion</param>
            public float HeadingDiff(Quaternion current, Quaternion corrected)
            {
                // Relative rotation that takes current to corrected, measured on two horizontal
                // axes and averaged.
                var q = (corrected * Quaternion.Inverse(current));
                var uniforward = q * Vector3.forward;
                // Dropping y and normalising keeps only the yaw part of where forward ends up.
                uniforward.y = 0;
                float angle = Vector3.SignedAngle(Vector3.forward, uniforward.normalized, Vector3.up);
                var uniright = q * Vector3.right;
                uniright.y = 0;
                float angle2 = Vector3.SignedAngle(Vector3.right, uniright.normalized, Vector3.up);
                // LerpAngle takes the shorter way round, so 170 and -170 average to 180, not 0.
                return Mathf.LerpAngle(angle, angle2, 0.5f);
            }

            public void ApplyError(float deltaTime)
            {
                // Quaternion.Lerp clamps its factor to 0..1, so a deltaTime of 1 or more snaps
                // rotationOffset straight to error.
                rotationOffset = Quaternion.Lerp(rotationOffset, error, deltaTime);
            }
        }

        /// <summary>
        /// Switches read by SetReference, MakeRotationOffsets, Apply and the normalisers; the three
        /// lock flags pick which leg hinges Apply enforces.
        /// </summary>
        public struct LimitSettings
        {
            /// <summary>
            /// When true, SetReference overwrites the estimated world rotation with identity after
            /// estimating it.
            /// </summary>
            public bool DontuseWorld;
            /// <summary>
            /// When true, Apply sets each rotationOffset to identity on every frame, so the stored
            /// offsets are lost, not just bypassed.
            /// </summary>
            public bool clearOffsets;
            /// <summary>
            /// When true, SetReference measures per-sensor heading offsets with
            /// ForceWorldAlignement, MakeRotationOffsets keeps them, and both normalisers apply
            /// each sensor's World yaw.
            /// </summary>
            public bool HostileEnvironment;
            float ShinTwist;
            public bool thigh2shinlock;
            public bool foot2shinlock;
            public bool shin2hiplock;

            /// <summary>
            /// Sets only the three lock flags; the other settings keep their values.
            /// </summary>
            public void Setall(bool set)
            {
                thigh2shinlock = set;
                foot2shinlock = set;
                shin2hiplock = set;
            }
        }

        /// <summary>
        /// Forwards the pose to the balance helper held in bavatar.
        /// </summary>
        public void SetPose(BalancedAvatar.AvatarPose pose)
        {
            bavatar.pose = pose;
        }

        /// <summary>
        /// The integer values index ReferencePose: Straight_pose 0, T_pose 1, Floor_pose 2.
        /// </summary>
        public enum Pose
        {
            Straight_pose,
            T_pose,
            Floor_pose,
        }

        public bool IsInitialized => initialized;

        public bool HasReference => hasOffsets;

        public void SetSettings(BodyCalibration.LimitSettings newsettings)
        {
            limitsettings = newsettings;
        }

        /// <summary>
        /// Every field is assigned before Init runs; Init then replaces Bones with a 21-entry array
        /// and rebuilds IMUtransforms, Heel, moreSpines, bavatar and IndexAddressMap. Because
        /// hasOffsets is false here, Init also resets calibrations to 19 identity entries.
        /// </summary>
        public BodyCalibration(SmartsuitActor actor) //Construct before init.
        {
            int nBones = 19;
            Actor = actor;
            Bones = new Transform[nBones];
            calibrations = new SensorCalibration[nBones];
            world = Quaternion.identity;
            initialized = false;
            hasOffsets = false;
            position = Vector3.up;
            lean = 0;
            debugmode = false;
            limitsettings = new LimitSettings()
            {
                DontuseWorld = false,
                clearOffsets = false,
                shin2hiplock = false,
                foot2shinlock = false,
                thigh2shinlock = false,
            };
            // Three slots, one per Pose value.
            ReferencePose = new Frame[(int)Pose.Floor_pose + 1];
            SpineUseShoulders = false;
            moreSpines = 1;

            bavatar = new BalancedAvatar() { animator = actor.GetComponentPerformance<Animator>(), };
            bavatar.Start();
            // Heel starts as the actor root and is replaced in Init by the lowest transform under
            // the left foot.
            Heel = actor.transform;

            IMUtransforms = new Transform[nBones];
            IndexAddressMap = new int[256];

            Init(actor);

        }

        /// <summary>
        /// Collects every piece of rig data the other methods rely on; it must run before
        /// SetReference, which returns without doing anything while initialized is false.
        /// </summary>
        public void Init(SmartsuitActor actor)
        {
            Actor = actor;
            // Restores the pose slots when deserialization left the array null or empty.
            if (ReferencePose == null || ReferencePose.Length == 0)
            {
                ReferencePose = new Frame[(int)Pose.Floor_pose + 1];
            }

            // HumanBodyBones values 0 to 20 run from Hips to RightToes, so this holds every bone
            // up to and including the toes; Chest is index 8 and Spine is 7.
            Bones = new Transform[21];
            // Keeps existing offsets when a reference was already taken, so calling Init again
            // does not discard a calibration.
            if (!hasOffsets)
            {
                ResetOffsets();
            }
            int boneCountDifference = 0;
            for (int i = 0; i < Bones.Length; i++)
            {
                // A missing bone is stored as null and counted, which leaves initialized false at
                // the end.
                Bones[i] = Actor.Bone((HumanBodyBones)i);

                if (Bones[i] == null)
                {
                    boneCountDifference++;
                }
            }
            var objects = Actor.transform.GetComponentsInChildrenPerformance<Transform>();
            List<Transform> imus = new List<Transform>();
            foreach (var obj in objects)
            {
                // Substring match on the name; GetIMUtransform later picks among these by the hex
                // form of a sensor address.
                if (obj.name.Contains("IMU_"))
                {
                    imus.Add(obj);
                }
            }
            IMUtransforms = imus.ToArray();

            // Walks every transform under the left foot, the foot included, and keeps the one
            // lowest in the actor's local space; Center uses its height as the floor level.
            float nearestFootHeelConvergencepoint = 10000;
            var trans = actor.transform;
            foreach (var child in Bones[(int)HumanBodyBones.LeftFoot].GetComponentsInChildrenPerformance<Transform>())
            {
                var ypos = trans.InverseTransformPoint(child.position).y;
                if (ypos < nearestFootHeelConvergencepoint)
                {
                    nearestFootHeelConvergencepoint = ypos;
                    Heel = child;
                }
            }

            // A Chest whose parent is not Spine has at least one bone in between, and Apply then
            // blends two spine bones in place of one.
            if (Bones[(int)HumanBodyBones.Chest].parent != Bones[(int)HumanBodyBones.Spine])
            {
                moreSpines = 2;
            }
            else
            {
                moreSpines = 1;
            }

            bavatar = new BalancedAvatar() { animator = actor.GetComponentPerformance<Animator>(), };
            bavatar.Start();
            InitIndexOfAddressMap();
            // True only when all 21 bones were found.
            initialized = boneCountDifference == 0;
        }
        /// <summary>
        /// Stores the frame in the slot for pose; a straight pose then runs the full calibration
        /// from that stored slot, a floor pose draws the axes it rotated about relative to the
        /// straight pose, and a T_pose is only stored.
        /// </summary>
        public void SetReference(ref Frame frame, Pose pose, bool estimateWorld = true)
        {
            int index = (int)pose;
            if (index >= 0 && index < ReferencePose.Length)
            {
                ReferencePose[index] = frame;
            }
            if (pose == Pose.Straight_pose)
            {
                SetReference(ref ReferencePose[(int)Pose.Straight_pose], estimateWorld);
            }
            else if (pose == Pose.Floor_pose)
            {
                Compare(Pose.Straight_pose, Pose.Floor_pose);
            }
        }

        /// <summary>
        /// Pairs sensors by position in the two frames, so both frames must list sensors in the
        /// same order; each axis is drawn in blue at the sensor's bone for 2 seconds, turned by
        /// world.
        /// </summary>
        void Compare(Pose pose1, Pose pose2)
        {
            int index1 = (int)pose1;
            int index2 = (int)pose2;
            int count = Mathf.Min(ReferencePose[index1].Size, ReferencePose[index2].Size);
            for (int i = 0; i < count; i++)
            {
                byte addr = ReferencePose[index1].sensors[i].addr;
                Quaternion q0 = ReferencePose[index1].sensors[i].UnityQuaternion;
                Quaternion q1 = ReferencePose[index2].sensors[i].UnityQuaternion;
                Vector3 axis = RotationAxisOf(q0, q1);
                int index = Smartsuit.boneIndexforAddr(addr);
                Debug.DrawRay(Bones[index].position, world * axis, Color.blue, 2);
            }
        }

        Vector3 RotationAxisOf(Quaternion from, Quaternion to)
        {
            // Turns world down by the rotation from 'from' to 'to' and crosses it with down,
            // giving the tilt axis; a delta that moves down onto (0,0,1) gives (1,0,0), and no
            // rotation gives a zero vector.
            return Vector3.Cross(to * Quaternion.Inverse(from) * Vector3.down, Vector3.down).normalized;
        }

        /// <summary>
        /// Puts the actor in its T-pose and re-centres it over the actor origin without touching
        /// the calibration.
        /// </summary>
        public void AssumePose()
        {
            Actor.AssumeTPose();
            bavatar.Update();
            Center();
        }

        /// <summary>
        /// Calibration is added to the sensors instead of the bones, as the restpose is not known for the sensors.
        /// </summary>
        public void ForceWorldAlignement(ref Frame frame)
        {
            // Resizing replaces all calibration entries and the world rotation with identity
            // values before the new headings are measured.
            if (calibrations == null || calibrations.Length != frame.Size)
            {
                calibrations = new SensorCalibration[frame.Size];
                ResetOffsets(frame.Size);

            }
            float avrg = 0;
            for (int i = 0; i < calibrations.Length; i++)
            {
                byte addr = frame.sensors[i].addr;
                // Looks for a transform named after the sensor's hex address and falls back to the
                // bone that the address maps to.
                Transform imu = GetIMUtransform(addr);
                if (imu == null)
                {
                    imu = Bones[Smartsuit.boneIndexforAddr(addr)];
                }
                Vector3 fw = Vector3.up;
                Vector3 measured = Vector3.up;
                // For each branch the model axis and the measured axis are both flattened to the
                // horizontal plane, so only their yaw difference is compared.
                if (addr == 64 || addr == 33 || addr == 97)
                {
                    fw = imu.rotation * Vector3.forward;
                    fw.y = 0;
                    measured = frame.sensors[i].UnityQuaternion * Vector3.forward;
                    measured.y = 0;
                }
                else if (addr == 3 || addr == 131)
                {
                    fw = imu.rotation * Vector3.up;
                    fw.y = 0;
                    measured = frame.sensors[i].UnityQuaternion * Vector3.up;
                    measured.y = 0;
                }
                else
                {
                    fw = imu.rotation * Vector3.forward;
                    fw.y = 0;
                    measured = frame.sensors[i].UnityQuaternion * Vector3.forward;
                    measured.y = 0;
                }

                // Signed yaw in degrees from the measured direction to the model direction, about
                // world up.
                float angle = Vector3.SignedAngle(measured, fw, Vector3.up);

                Debug.DrawRay(imu.position, measured * 0.05f, Color.magenta, 1.0f);
                Debug.DrawRay(imu.position, fw * 0.10f, Color.red, 1.0f);
                Debug.DrawLine(imu.position + measured * 0.05f, imu.position + fw * 0.10f, Color.yellow, 1.0f);

                calibrations[i].HeadingOffset = angle;

                avrg += angle;

            }
            // Subtracting the mean leaves only each sensor's spread around the average: angles 10,
            // 20 and 30 have mean 20 and become -10, 0 and 10, so the offsets sum to zero.
            avrg /= calibrations.Length;
            for (int i = 0; i < calibrations.Length; i++)
            {
                calibrations[i].HeadingOffset -= (avrg);
            }
        }

        /// <summary>
        /// Walks two address chains, one from 0 and one from 128, through consecutive addresses (0,
        /// 1, 2 and so on) for as long as both neighbours resolve, and nudges each next sensor's
        /// heading toward its predecessor. The t argument is only written to the log.
        /// </summary>
        public void ReAlignSensors(ref Frame frame, float t)
        {
            Debug.Log("ReAligningSensors + " + t);
            int[] chains = new int[]{
                0, 128,
            };
            string str = "";
            for (int j = 0; j < chains.Length; j++)
            {
                int i = chains[j];
                int neck = i + 1;
                int Oindex;
                int Nindex;
                // TryGetIndexOfAdress can return true with an index of -1 for an address that is
                // not found, so the range check below is what ends the walk in that case.
                while (TryGetIndexOfAdress(i, out Oindex) && TryGetIndexOfAdress(neck, out Nindex))
                {
                    str += i + ", ";
                    if ((Nindex > frame.sensors.Length || Nindex < 0) || Oindex > frame.sensors.Length || Oindex < 0)
                    {
                        break;
                    }

                    // Each sensor's calibrated left axis, from World * sensor * rotationOffset
                    // applied to Left, is used as its heading.
                    Vector3 oheading = calibrations[Oindex].World * frame.sensors[Oindex].UnityQuaternion * calibrations[Oindex].rotationOffset * calibrations[Oindex].Left;
                    Vector3 nheading = calibrations[Nindex].World * frame.sensors[Nindex].UnityQuaternion * calibrations[Nindex].rotationOffset * calibrations[Nindex].Left;

                    Vector3 pos = Actor.Bone((HumanBodyBones)Smartsuit.boneIndexforAddr(neck)).position;

                    Quaternion iworld = Quaternion.Inverse(world);

                    oheading.y = 0;
                    nheading.y = 0;

                    Debug.DrawRay(pos, iworld * oheading * 0.1f, Color.yellow);
                    Debug.DrawRay(pos, iworld * nheading * 0.1f, Color.cyan);
                    Debug.DrawLine(pos + iworld * oheading * 0.1f, pos + iworld * nheading * 0.1f, Color.red);
                    // Signed yaw from the earlier sensor's heading to the next one's; only a tenth
                    // of it is removed per call, so a 20 degree gap shrinks by 2 degrees each
                    // time.
                    float offsetDifference = Vector3.SignedAngle(oheading, nheading, Vector3.up);

                    calibrations[Nindex].HeadingOffset -= offsetDifference * 0.1f;

                    // Moves one step along the chain: the next sensor becomes the reference for
                    // the one after it.
                    i = neck;
                    neck++;
                }
            }
            Debug.Log(str);

        }

        void InitIndexOfAddressMap()
        {
            // Allocates a fresh zero-filled map, so any stored entries are lost.
            IndexAddressMap = new int[256];
        }

        /// <summary>
        /// Linear search over calibrations by stored Addr; before MakeRotationOffsets has filled
        /// Addr, every entry reads 0, so address 0 matches index 0.
        /// </summary>
        int GetSensorIndex(int addr)
        {
            for (int i = 0; i < calibrations.Length; i++)
            {
                if (calibrations[i].Addr == addr)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the calibrations search, not the map. It returns false when the map is missing or
        /// when a nonzero address resolves to index 0, and returns true with -1 when no entry
        /// matches.
        /// </summary>
        public bool TryGetIndexOfAdress(int addr, out int index)
        {
            if (IndexAddressMap != null && IndexAddressMap.Length == 256)
            {
                index = GetSensorIndex(addr);
                return !(index == 0 && addr != 0);
            }
            index = -1;
            return false;
        }

        /// <summary>
        /// Direct map lookup with no checks; an address outside 0..255 throws, and an address never
        /// set returns 0.
        /// </summary>
        public int GetIndexOfAddress(int addr)
        {
            return IndexAddressMap[addr];
        }

        /// <summary>
        /// Reallocates the map (clearing every entry) when it is null or shorter than index, then
        /// stores index under addr.
        /// </summary>
        void SetIndexOfAddress(int index, int addr)
        {
            if (IndexAddressMap == null || IndexAddressMap.Length < index)
            {
                InitIndexOfAddressMap();
            }

            IndexAddressMap[addr] = index;
        }
        /// <summary>
        /// Full calibration. The order matters: the rig must be in its centred T-pose before the
        /// hips position and bone rotations are read, heading offsets must exist before world is
        /// estimated, and world must be final before MakeRotationOffsets folds it into each offset.
        /// </summary>
        public void SetReference(ref Frame frame, bool estimateWorld = true)
        {
            if (!initialized) { return; }
            // Resizing resets all offsets and world to identity, so a frame with a different
            // sensor count starts from a clean calibration.
            if (calibrations == null || calibrations.Length != frame.Size)
            {
                calibrations = new SensorCalibration[frame.Size];
                ResetOffsets(frame.Size);

            }
            Actor.AssumeTPose();
            bavatar.Update();
            Center();

            if (limitsettings.HostileEnvironment)
            {
                ForceWorldAlignement(ref frame);
            }

            // Hips position after centring; Apply pins the hips back to it every frame.
            position = Bones[(int)HumanBodyBones.Hips].position;
            if (estimateWorld) EstimateWorldRotation(ref frame);
            if (limitsettings.DontuseWorld) world = Quaternion.identity;
            MakeRotationOffsets(ref frame);


        }

        /// <summary>
        /// Starts at 1, so Hips (bone 0) gets no line; each other bone gets a line to its parent
        /// and a 0.08 ray along its forward axis.
        /// </summary>
        public void DrawBones(Color color, float time = 1)
        {
            for (int i = 1; i < Bones.Length; i++)
            {
                Debug.DrawLine(Bones[i].position, Bones[i].parent.position, color, time);
                Debug.DrawRay(Bones[i].position, Bones[i].forward * 0.08f, color, time);
            }
        }


        public UnityEngine.Vector3 CenterOfMass()
        {
            // Average of the balance helper's centre-of-mass parts.
            return bavatar.centerofmass.Position(global::CenterOfMass.Part.Average);
        }
        /// <summary>
        /// World-space position of the Hips bone; setting it moves the hips transform.
        /// </summary>
        Vector3 HipPosition
        {
            get => Bones[(int)HumanBodyBones.Hips].position;
            set => Bones[(int)HumanBodyBones.Hips].position = value;
        }
        /// <summary>
        /// Calls the overload with no arguments, which resolves to the average centre of mass
        /// rather than the lower-body one.
        /// </summary>
        public UnityEngine.Vector3 CenterOfMassOffset()
        {
            return this.CenterOfMass() - HipPosition;
        }

        /// <summary>
        /// With lowerbody true (the default when an argument is given) returns the torso-and-legs
        /// centre; false falls back to the average.
        /// </summary>
        public UnityEngine.Vector3 CenterOfMass(bool lowerbody = true)
        {
            if (!lowerbody)
            {
                return CenterOfMass();
            }
            else
            {
                return bavatar.centerofmass.TorseAndLegsPosition();
            }
        }
        /// <summary>
        /// Moves the hips so the balance target sits over the actor origin horizontally and the
        /// heel sits at the origin's height. For a target at local x 0.1, z -0.05 and a heel at
        /// local height 0.08, the hips shift by (-0.1, -0.08, 0.05) in the actor's axes.
        /// </summary>
        public void Center()
        {
            bavatar.Update();
            Vector3 centerofmass = bavatar.targetofGravity;
            Vector3 calPosition = Actor.transform.InverseTransformPoint(centerofmass);
            // Without a heel the floor height is taken as 0 in actor space.
            float heelheight = Heel ? Actor.transform.InverseTransformPoint(Heel.position).y : 0;
            calPosition.y = heelheight;
            // The target point is converted back to world space, and its offset from the actor's
            // origin is subtracted from the hip position.
            HipPosition -= Actor.transform.TransformPoint(calPosition) - Actor.transform.position;
        }

        /// <summary>
        /// Assumes calibration can be used as Tposeoffsets Only required for estimation of foot contact at the time
        /// </summary>
        void MakeRotationOffsets(ref Frame frame)
        {
            // Solves each rotationOffset so that world * (World * sensor * rotationOffset) equals
            // the bone's reference rotation: substituting rotationOffset gives world *
            // inverse(world) * bone = bone. Skipped entirely while the frame runs its body model,
            // leaving hasOffsets unchanged.
            var rworld = Quaternion.Inverse(world);
            Vector3 fw = world * Vector3.forward;
            BodyPose bodyPose = ReferenceSpace.SmartsuitTpose();
            bodyPose.rotation[0] = Quaternion.identity;

            if (frame.isRunningBodyModel)
            {
                return;
            }

            for (int i = 0; i < calibrations.Length; i++)
            {
                int cIndex = Smartsuit.boneIndexforAddr(frame.sensors[i].addr);

                // Outside hostile mode the heading yaw is cleared here, so the offset absorbs the
                // whole heading and World becomes identity.
                if (!limitsettings.HostileEnvironment)
                {
                    calibrations[i].HeadingOffset = 0;
                }
                // A sensor whose address maps past the bone array or to a missing bone keeps its
                // previous offset, but still gets its address, initial rotation and axes below.
                if (cIndex < Bones.Length && Bones[cIndex] != null)
                {
                    calibrations[i].rotationOffset = Quaternion.Inverse(calibrations[i].World * frame.sensors[i].UnityQuaternion) * rworld * Bones[cIndex].rotation;
                    // error starts equal to the offset, so ApplyError has no effect until error is
                    // changed.
                    calibrations[i].error = calibrations[i].rotationOffset;
                }
                calibrations[i].Addr = frame.sensors[i].addr;
                calibrations[i].initialRotation = bodyPose.rotation.Length > cIndex ? bodyPose.rotation[cIndex] : Quaternion.identity;

                // Stores world forward and world up in the sensor's calibrated frame by applying
                // the inverse of the calibrated rotation; HeadingForward later rotates them back
                // with the live rotation.
                calibrations[i].forward = Quaternion.Inverse(calibrations[i].World * frame.sensors[i].UnityQuaternion * calibrations[i].rotationOffset) * fw;
                calibrations[i].up = Quaternion.Inverse(calibrations[i].World * frame.sensors[i].UnityQuaternion * calibrations[i].rotationOffset) * Vector3.up;
            }
            hasOffsets = true;
        }

        /// <summary>
        /// Earlier heading estimate: the horizontal mean forward of addresses 0x20, 0x60, 0x21 and
        /// 0x61 defines the body forward, and world is set to the inverse of the look rotation
        /// along it.
        /// </summary>
        void EstimateWorldRotation_old(ref Frame frame, bool StraightposeBody = false)
        {
            Transform leftarm = Bones[(int)HumanBodyBones.LeftUpperArm];
            Transform rightarm = Bones[(int)HumanBodyBones.RightUpperArm];

            Vector3 forward = Vector3.zero;
            Vector3 straightstandright = Vector3.zero;
            Vector3 straightstandleft = Vector3.zero;
            Vector3 accelVector = new Vector3(0, -1, 0);

            int forwardmagbones = 0;
            int leftstraightbones = 0;
            int rightstraightbones = 0;

            for (int i = 0; i < calibrations.Length; i++)
            {
                if (!limitsettings.HostileEnvironment)
                {
                    // Outside hostile mode heading yaws are cleared before they are used in the
                    // forward sum.
                    calibrations[i].HeadingOffset = 0;
                }

                if (frame.sensors[i].addr == 0x20 || frame.sensors[i].addr == 0x60
                    || frame.sensors[i].addr == 0x21 || frame.sensors[i].addr == 0x61)
                {
                    forwardmagbones++;
                    forward += (calibrations[i].World * frame.sensors[i].UnityQuaternion) * Vector3.forward;
                }

                if (frame.sensors[i].addr == 0x22 || frame.sensors[i].addr == 0x23 || frame.sensors[i].addr == 0x24)
                {
                    rightstraightbones++;
                    straightstandright += calibrations[i].World * frame.sensors[i].UnityQuaternion * accelVector;
                }

                if (frame.sensors[i].addr == 0x62 || frame.sensors[i].addr == 0x63 || frame.sensors[i].addr == 0x64)
                {
                    leftstraightbones++;
                    straightstandleft += calibrations[i].World * frame.sensors[i].UnityQuaternion * accelVector;
                }

            }
            forward.y = 0;
            forward.Normalize();
            Quaternion W = Quaternion.LookRotation(forward, Vector3.up);
            world = Quaternion.Inverse(W);

            // Optional straightening of the upper arms: after the vectors below are set to down,
            // each arm is rotated in world space so its side direction turns toward world * down.
            if (StraightposeBody)
            {
                Vector3.OrthoNormalize(ref forward, ref straightstandright);
                Vector3.OrthoNormalize(ref forward, ref straightstandleft);

                straightstandright = Vector3.down;
                straightstandleft = Vector3.down;

                leftarm.rotation = Quaternion.FromToRotation(Vector3.left, world * straightstandright) * leftarm.rotation;
                rightarm.rotation = Quaternion.FromToRotation(Vector3.right, world * straightstandleft) * rightarm.rotation;
            }
        }

        /// <summary>
        /// world becomes the inverse of the look rotation along the sensor-derived forward, so
        /// world maps that direction onto +Z.
        /// </summary>
        void EstimateWorldRotation(ref Frame frame)
        {
            Quaternion W = Quaternion.LookRotation(IMUforward(ref frame), Vector3.up);
            world = Quaternion.Inverse(W);

        }


        /// <summary>
        /// Position of the first sensor with this address in the frame, or -1 when the frame has
        /// none or no sensors at all.
        /// </summary>
        int IndexForSensor(ref Frame frame, byte addr)
        {
            if (frame.sensors != null)
                for (int i = 0; i < frame.sensors.Length; i++)
                {
                    if (addr == frame.sensors[i].addr)
                    {
                        return i;
                    }
                }
            return -1;
        }


        Transform GetIMUtransform(byte addr)
        {
            // BitConverter writes one byte as two uppercase hex digits, for example 0x83 as "83"
            // and 0x0A as "0A"; the first IMU transform whose name contains them is returned, or
            // null if none matches.
            string hexaddr = BitConverter.ToString(new byte[] { addr });
            for (int i = 0; i < IMUtransforms.Length; i++)
            {
                if (IMUtransforms[i].name.Contains(hexaddr))
                {
                    return IMUtransforms[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Estimates body forward from matched sensor pairs: for each pair found in the frame, the
        /// difference of their forward and up vectors is summed, and the horizontal perpendicular
        /// of the sum is returned. An empty or missing sensor list gives Vector3.forward.
        /// </summary>
        Vector3 IMUforward(ref Frame frame)
        {
            if (frame.sensors != null && frame.sensors.Length != 0)
            {
                Vector3 fw = Vector3.zero;
                byte[] checks = new byte[]{
                0x0 , 0x80,
                0x1 , 0x81,
                0x2 , 0x82,
                0x3 , 0x83,
                0x20, 0x60,
                0x21, 0x61,
                0x22, 0x62,
                0x23, 0x63,
                0x24, 0x64,
                0x40
                };

                // Reads checks[2i] and checks[2i + 1] for i from 0 to 8; a pair counts only when
                // both addresses are present.
                for (int i = 0; i < 9; i++)
                {
                    int index0 = IndexForSensor(ref frame, checks[i * 2]);
                    int index1 = IndexForSensor(ref frame, checks[i * 2 + 1]);
                    if (index0 >= 0 && index1 >= 0)
                    {
                        var q0 = calibrations[index0].World * frame.sensors[index0].UnityQuaternion;
                        var q1 = calibrations[index1].World * frame.sensors[index1].UnityQuaternion;

                        var v = q0 * Vector3.forward - q1 * Vector3.forward + q0 * Vector3.up - q1 * Vector3.up;
                        fw += v;
                    }

                }
                // Crossing with up gives a horizontal perpendicular: a sum along (1,0,0) gives
                // (0,0,1).
                return Vector3.Cross(fw.normalized, Vector3.up);
            }
            return Vector3.forward;
        }

        /// <summary>
        /// Turns each upper arm in world space by the rotation taking the side axis to down, a 90
        /// degree swing from straight out to hanging.
        /// </summary>
        void MakeTposeStraight()
        {
            Transform leftarm = Bones[(int)HumanBodyBones.LeftUpperArm];
            Transform rightarm = Bones[(int)HumanBodyBones.RightUpperArm];

            leftarm.rotation = Quaternion.FromToRotation(Vector3.left, Vector3.down) * leftarm.rotation;
            rightarm.rotation = Quaternion.FromToRotation(Vector3.right, Vector3.down) * rightarm.rotation;
        }

        /// <summary>
        /// Tips both thighs forward or back by lean degrees about world left and gives both feet
        /// the opposite rotation.
        /// </summary>
        private void LeanBody()
        {
            Transform lhip = Bones[(int)HumanBodyBones.LeftUpperLeg];
            Transform rhip = Bones[(int)HumanBodyBones.RightUpperLeg];
            Transform lank = Bones[(int)HumanBodyBones.LeftFoot];
            Transform rank = Bones[(int)HumanBodyBones.RightFoot];

            var rot = Quaternion.AngleAxis(lean, Vector3.left);

            lhip.rotation = rot * lhip.rotation;
            rhip.rotation = rot * rhip.rotation;
            lank.rotation = Quaternion.Inverse(rot) * lank.rotation;
            rank.rotation = Quaternion.Inverse(rot) * rank.rotation;
        }

        /// <summary>
        /// Replaces calibrations with size identity entries (19 by default), resets world and
        /// clears hasOffsets; Addr, forward and up are left at zero.
        /// </summary>
        void ResetOffsets(int size = 19)
        {
            world = Quaternion.identity;
            calibrations = new SensorCalibration[size];
            for (int i = 0; i < calibrations.Length; i++)
            {
                calibrations[i].initialRotation = Quaternion.identity;
                calibrations[i].rotationOffset = Quaternion.identity;
                calibrations[i].error = Quaternion.identity;
                calibrations[i].HeadingOffset = 0;
            }
            hasOffsets = false;
        }

        /// <summary>
        /// Data has already been lowpassed
        /// </summary>
        public void Apply(ref Frame frame)
        {
            // While the frame runs its body model nothing here runs, including the hip repin at
            // the end.
            if (frame.isRunningBodyModel)
            {
                return;
            }

            // A frame whose sensor count differs from the calibration skips all rotation work;
            // only the hips are repinned.
            if (Bones != null && calibrations != null && calibrations.Length == frame.Size)
            {
                // Indexed by bone, not by sensor; slots for bones that no sensor maps to stay as
                // default quaternions unless derived below.
                Quaternion[] quaternionsFromSensors = new Quaternion[Bones.Length];

                int neckcount = 0;
                int spinecount = 0;
                for (int index = 0; index < frame.sensors.Length; index++)
                {
                    int cIndex = Smartsuit.boneIndexforAddr(frame.sensors[index].addr);
                    if (limitsettings.clearOffsets)
                    {
                        calibrations[index].rotationOffset = Quaternion.identity;
                    }

                    // Calibrated rotation: heading yaw, then the raw sensor rotation, then the
                    // stored offset.
                    Quaternion rotation = ((calibrations[index].World * frame.sensors[index].UnityQuaternion) * calibrations[index].rotationOffset);

                    if (cIndex < Bones.Length)
                    {
                        // Sensors that map to bone 0 or to Chest are averaged as they arrive: the
                        // second gets weight 1/2 against the first, the third 1/3 against that
                        // running blend.
                        if (cIndex == 0)
                        {
                            neckcount++;
                            if (neckcount > 1)
                            {
                                rotation = Quaternion.Lerp(quaternionsFromSensors[cIndex], rotation, 1.0f / neckcount);
                            }
                        }
                        if (cIndex == (int)HumanBodyBones.Chest)
                        {
                            spinecount++;
                            if (spinecount > 1)
                            {
                                rotation = Quaternion.Lerp(quaternionsFromSensors[cIndex], rotation, 1.0f / spinecount);
                            }
                        }

                        quaternionsFromSensors[cIndex] = rotation;
                    }

                    // The cooldown is updated for every sensor, including those whose bone index
                    // is out of range.
                    if (frame.sensors[index].MagneticInterference)
                    {
                        calibrations[index].magneticCooldown = 1;
                    }
                    else
                    {
                        calibrations[index].magneticCooldown = Mathf.Clamp01(calibrations[index].magneticCooldown - 0.01f);
                    }
                }
                var worldMatrix = world;

                // With nothing mapped to bone 0 but a Chest sensor present, hips are derived from
                // the Chest rotation and the legs are posed flat along the body heading.
                if (neckcount == 0 && spinecount > 0)
                {
                    //Lower back is upside down for some reason
                    var spinerotation = quaternionsFromSensors[(int)HumanBodyBones.Chest] * Quaternion.Euler(0, 0, 180);
                    var sagitalheading = Vector3.ProjectOnPlane(spinerotation * Vector3.right, Vector3.up);
                    var lookdir = (spinerotation * Vector3.forward);
                    // Halving the vertical part pulls the derived hips halfway toward level.
                    lookdir.y *= 0.5f;
                    quaternionsFromSensors[(int)HumanBodyBones.Hips] = Quaternion.LookRotation(lookdir, Vector3.Lerp(Vector3.up, Vector3.Cross(lookdir, sagitalheading), 0.5f));

                    Quaternion iWorldMatrix = Quaternion.Inverse(worldMatrix);

                    int[] indicesofbonesstrayingfurthest = new int[] { (int)HumanBodyBones.LeftUpperLeg, (int)HumanBodyBones.LeftLowerLeg, (int)HumanBodyBones.LeftFoot,
                        (int)HumanBodyBones.RightUpperLeg, (int)HumanBodyBones.RightLowerLeg, (int)HumanBodyBones.RightFoot
                    };

                    // The T-pose is applied so the leg bones hold their rest rotations, which are
                    // read below and turned to face lookdir's horizontal direction.
                    Actor.AssumeTPose();
                    bavatar.Update();
                    lookdir.y = 0;
                    for (int i = 0; i < indicesofbonesstrayingfurthest.Length; i++)
                    {
                        quaternionsFromSensors[indicesofbonesstrayingfurthest[i]] = Quaternion.LookRotation(lookdir) * Bones[indicesofbonesstrayingfurthest[i]].rotation;
                    }
                }

                // Rebuilds the Chest from the two shoulder sensors: its forward is perpendicular
                // to the chest up and the left-to-right shoulder line, then each shoulder is
                // turned so its side axis follows its own up vector.
                if (SpineUseShoulders)
                {
                    Vector3 lshldr = quaternionsFromSensors[(int)HumanBodyBones.LeftShoulder] * new Vector3(0, 1, 0);
                    Vector3 rshldr = quaternionsFromSensors[(int)HumanBodyBones.RightShoulder] * new Vector3(0, 1, 0);
                    Vector3 neckup = quaternionsFromSensors[(int)HumanBodyBones.Chest] * new Vector3(0, 1, 0);
                    Quaternion rot = Quaternion.LookRotation(Vector3.Cross(neckup, (lshldr - rshldr).normalized), neckup);
                    quaternionsFromSensors[(int)HumanBodyBones.Chest] = rot;
                    quaternionsFromSensors[(int)HumanBodyBones.LeftShoulder] = Quaternion.FromToRotation(rot * Vector3.left, lshldr) * rot * Quaternion.Euler(0, 0, 90);
                    quaternionsFromSensors[(int)HumanBodyBones.RightShoulder] = Quaternion.FromToRotation(rot * Vector3.right, rshldr) * rot * Quaternion.Euler(0, 0, -90);
                }

                // Spine always follows the hips turned 180 degrees about Z; the chest handling in
                // the final loop then overwrites the Spine bone with a blend.
                quaternionsFromSensors[(int)HumanBodyBones.Spine] = quaternionsFromSensors[(int)HumanBodyBones.Hips] * Quaternion.Euler(0, 0, 180);
                // Neck sits halfway between Chest and Head.
                quaternionsFromSensors[(int)HumanBodyBones.Neck] = Quaternion.Lerp(quaternionsFromSensors[(int)HumanBodyBones.Chest], quaternionsFromSensors[(int)HumanBodyBones.Head], 0.5f);

                Quaternion[] rawBoneRotations = new Quaternion[quaternionsFromSensors.Length];
                quaternionsFromSensors.CopyTo(rawBoneRotations, 0);

                // First keeps only the hips' yaw by aligning its local up with world up, then
                // aligns each shin's local Z with that heading turned 90 degrees, giving the hips'
                // right axis for the left shin and its left axis for the right shin.
                if (limitsettings.shin2hiplock)
                {
                    var prehibge = HingeOn(quaternionsFromSensors[(int)HumanBodyBones.Hips], Quaternion.identity, 1);

                    quaternionsFromSensors[(int)HumanBodyBones.LeftLowerLeg] = HingeOn(quaternionsFromSensors[(int)HumanBodyBones.LeftLowerLeg], prehibge * Quaternion.Euler(0, 90, 0));
                    quaternionsFromSensors[(int)HumanBodyBones.RightLowerLeg] = HingeOn(quaternionsFromSensors[(int)HumanBodyBones.RightLowerLeg], prehibge * Quaternion.Euler(0, -90, 0));
                }

                if (limitsettings.thigh2shinlock)
                {
                    // Aligns each thigh's local Z with its shin's local Z by the smallest
                    // rotation, so thigh and shin share one hinge axis.
                    quaternionsFromSensors[(int)HumanBodyBones.LeftUpperLeg] = HingeOn(quaternionsFromSensors[(int)HumanBodyBones.LeftUpperLeg], quaternionsFromSensors[(int)HumanBodyBones.LeftLowerLeg]);
                    quaternionsFromSensors[(int)HumanBodyBones.RightUpperLeg] = HingeOn(quaternionsFromSensors[(int)HumanBodyBones.RightUpperLeg], quaternionsFromSensors[(int)HumanBodyBones.RightLowerLeg]);
                }
                if (limitsettings.foot2shinlock)
                {
                    // Turns each foot about world Y only, so the horizontal direction of its local
                    // X matches that of the shin turned 90 degrees.
                    quaternionsFromSensors[(int)HumanBodyBones.LeftFoot] = SpinHingeOn(quaternionsFromSensors[(int)HumanBodyBones.LeftFoot],
                        quaternionsFromSensors[(int)HumanBodyBones.LeftLowerLeg] * Quaternion.Euler(0, 90, 0), 0);
                    quaternionsFromSensors[(int)HumanBodyBones.RightFoot] = SpinHingeOn(quaternionsFromSensors[(int)HumanBodyBones.RightFoot],
                        quaternionsFromSensors[(int)HumanBodyBones.RightLowerLeg] * Quaternion.Euler(0, -90, 0), 0);
                }

                int chestIndex = (int)HumanBodyBones.Chest;
                for (int i = 0; i < quaternionsFromSensors.Length; i++)
                {

                    if (Bones[i] != null)
                    {
                        if (i == chestIndex)
                        {
                            // Chest is index 8 and Spine 7, so i - 1 is the Spine bone; both
                            // rotations are turned into the world frame before blending.
                            Quaternion offsetBodyRotation = worldMatrix * quaternionsFromSensors[i - 1];
                            Quaternion offsetRotation = worldMatrix * quaternionsFromSensors[i];
                            if (moreSpines == 1)
                            {
                                // With one spine bone it takes the midpoint; with two, the Spine
                                // gets one third and the Chest's parent two thirds of the way from
                                // the lower to the upper trunk rotation.
                                Bones[i - 1].rotation = Quaternion.Lerp(offsetBodyRotation, offsetRotation, 0.5f);
                            }
                            else
                            {
                                Bones[i - 1].rotation = Quaternion.Lerp(offsetBodyRotation, offsetRotation, 0.333f);
                                Bones[i].parent.rotation = Quaternion.Lerp(offsetBodyRotation, offsetRotation, 0.666f);
                            }

                        }
                        // Bones whose slot was never filled receive world times a default
                        // quaternion.
                        Bones[i].rotation = worldMatrix * quaternionsFromSensors[i];

                    }
                }
            }

            // Pins the hips to the reference position so only rotations move the rig.
            HipPosition = position;
        }

        /// <summary>
        /// Estimates the new heading of a limb/trunk based on last heading and current orientation, uses angle between World Y up and sensor up to estimate weight between the two.
        /// </summary>
        Vector3 HeadingForward(Quaternion quat, int sensorIndex)
        {
            // Applies the sensor's offset and reads its stored calibration vector to find the
            // current horizontal forward.
            return HeadingForward(quat * calibrations[sensorIndex].rotationOffset, calibrations[sensorIndex].forward, calibrations[sensorIndex].forward);
        }

        /// <summary>
        /// Estimates the new heading of a limb/trunk based on last supplied forward and up vectors, uses angle between World Y up and sensor up to estimate weight between the two.
        /// </summary>
        Vector3 HeadingForward(Quaternion quat, Vector3 fw, Vector3 up)
        {
            // factor maps forward.y from 1, 0 and -1 to -1, 0 and 1; forward.y = -0.5 gives acos =
            // 2.094, /π = 0.667, -0.5 = 0.167, x2 = 0.333, so the result moves a third of the way
            // toward the up vector.
            Vector3 forward = quat * fw;
            Vector3 upvector = quat * up;
            float factor = ((Mathf.Acos(forward.y) / ((float)Math.PI)) - 0.5f) * 2;
            Vector3 lerpForward = forward;
            // flip makes the blend weight positive and points the up vector the matching way, so a
            // forward pointing straight up blends fully toward -up.
            float flip = Mathf.Sign(factor);
            lerpForward = Vector3.Lerp(forward, upvector * flip, factor * flip);

            lerpForward.y = 0;
            return lerpForward.normalized;
        }



        /// <summary>
        /// Unit vector for 0, 1 or 2 along X, Y or Z; any other value gives zero.
        /// </summary>
        static Vector3 Axis(int axis)
        {
            return new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
        }


        /// <summary>
        /// Applies the smallest rotation that brings the chosen local axis of quaternion onto the
        /// same axis of rigid, leaving twist about that axis free.
        /// </summary>
        Quaternion HingeOn(Quaternion quaternion, Quaternion rigid, int axis = 2)
        {
            var val = Axis(axis);
            var hingeAxis = rigid * val;
            var originalAxis = quaternion * val;
            return Quaternion.FromToRotation(originalAxis, hingeAxis) * quaternion;
        }
        /// <summary>
        /// Compares the chosen axis of both rotations after flattening y, and turns quaternion
        /// about the spin axis (Y by default) by the signed angle between them.
        /// </summary>
        Quaternion SpinHingeOn(Quaternion quaternion, Quaternion rigid, int axis = 2, int spin = 1)
        {
            var val = Axis(axis);
            var spinz = Axis(spin);
            var hingeAxis = rigid * val;
            var originalAxis = quaternion * val;
            hingeAxis.y = 0;
            originalAxis.y = 0;
            var difference = Quaternion.AngleAxis(Vector3.SignedAngle(originalAxis, hingeAxis, spinz), spinz);

            return difference * quaternion;
        }

        /// <summary>
        /// Horizontal angle in radians from +Z, signed by x: (1,0,0) gives π/2 and (0,0,-1) gives
        /// π, because Mathf.Sign(0) returns 1.
        /// </summary>
        float Forwardangle(Vector3 vector)
        {
            vector.y = 0;
            vector.Normalize();
            float angle = Mathf.Acos(vector.z) * Mathf.Sign(vector.x);
            return angle;
        }

        void Forwardthings()
        {
        }

        /// <summary>
        /// Fixed slot order of the normalised outputs: slot i always holds the sensor with address
        /// ml_addr[i], whatever its position in the frame.
        /// </summary>
        static byte[] ml_addr = new byte[] {
            0x00, 0x01, 0x02, 0x03,
            0x40, 0x80, 0x81, 0x82, 0x83,
            0x20, 0x21, 0x22, 0x23, 0x24,
            0x60, 0x61, 0x62, 0x63, 0x64,
        };

        /// <summary>
        /// 19 slots of 12 values plus 2 swing values, 230 in total.
        /// </summary>
        int ml_valuesize => ml_addr.Length * 12 + 2;
        /// <summary>
        /// Slot i of the mirrored output takes its values from slot ml_mirror_index[i]; for example
        /// slot 0 reads slot 5, slot 5 reads slot 0 and slot 4 reads itself.
        /// </summary>
        static int[] ml_mirror_index = new int[] {
            0x05, 0x06, 0x07, 0x08, 0x04,
            0x00, 0x01, 0x02, 0x03,
            0x0E, 0x0F, 0x10, 0x11, 0x12,
            0x09, 0x0A, 0x0B, 0x0C, 0x0D,
        };
        /// <summary>
        /// Linear search of ml_addr; an address not listed returns false with index 0.
        /// </summary>
        static bool ml_trySlot(byte addr, out int index)
        {
            for (int i = 0; i < ml_addr.Length; i++)
            {
                if (ml_addr[i] == addr)
                {
                    index = i;
                    return true;
                }
            }
            index = 0;
            return false;
        }

        /// <summary>
        /// Names each entry of NormalizeBodyFrame's output; byte.ToString writes the address in
        /// decimal, so 0x80 produces "128accel.x".
        /// </summary>
        public string[] NormalizedValueTitles()
        {
            string[] titles = new string[ml_valuesize];
            string[] coordinates = new string[] { ".x", ".y", ".z" };
            for (int i = 0; i < ml_addr.Length; i++)
            {
                // Each slot spans 12 entries: acceleration at 0-2, gyro at 3-5, forward at 6-8 and
                // up at 9-11; slot 18 ends at 227.
                int index = i * 3 * 4;
                string addr = ml_addr[i].ToString();
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j] = addr + "accel" + coordinates[j];
                }
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j + 3] = addr + "gyro" + coordinates[j];
                }
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j + 6] = addr + "forward" + coordinates[j];
                }
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j + 9] = addr + "up" + coordinates[j];
                }
            }
            // Both swing titles are placed at Length-2 and Length-1, after the sensor slots.
            titles[titles.Length - 2] = "LeftSwing.x";
            titles[titles.Length - 1] = "RightSwing.x";
            return titles;
        }







        /// <summary>
        /// Drops the vertical component of a vector without normalising it.
        /// </summary>
        Vector3 Horz(Vector3 vec)
        {
            vec = Vector3.Scale(vec, new Vector3(1, 0, 1));
            return vec;
        }

        public void DebugDraw(ref Frame frame)
        {

        }

        /// <summary>
        /// Returns 230 values in the ml_addr slot layout of NormalizedValueTitles, expressed
        /// relative to the pelvis heading (and for limbs, to a leg heading), plus two leg swing
        /// angles; slots for absent sensors stay zero. Unlike NormalizeBodyFrame2, it does not
        /// check the calibration size.
        /// </summary>
        public float[] NormalizeBodyFrame(ref Frame frame, bool debugdraw = false, bool mirrorPose = false)
        {
            float[] values = new float[ml_valuesize];

            // Debug drawing origin; mirrored output is drawn at a different spot than plain
            // output.
            Vector3 origin = Vector3.left * (mirrorPose ? 8f : 4f);

            Vector3 heading_Sum = Vector3.zero;
            Vector3 headingR = Vector3.zero;
            Vector3 headingL = Vector3.zero;
            Vector3 headingC = Vector3.zero;

            //Determine general forward
            for (int i = 0; i < frame.Size; i++)
            {
                switch (frame.sensors[i].addr)
                {
                    case 0x00://spine
                        // The addresses 0x00 and 0x80 both add to the body heading sum.
                        heading_Sum += HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                        break;
                    case 0x80://spine top
                        heading_Sum += HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                        break;
                    // The 0x03 and 0x83 sensors give the two leg headings.
                    case 0x03:
                        headingR = HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                        break;
                    case 0x83:
                        headingL = HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                        break;
                }
            }
            heading_Sum.Normalize();

            // A missing leg sensor falls back to the body heading, which makes its relative swing
            // angle 0.
            if (headingR == Vector3.zero)
            {
                headingR = heading_Sum;
            }

            if (headingL == Vector3.zero)
            {
                headingL = heading_Sum;
            }
            Quaternion qref = Quaternion.FromToRotation(heading_Sum, Vector3.forward);//Pelvis reference (only for rotations)
            Quaternion qll = Quaternion.FromToRotation(headingR, Vector3.forward);//Leg left reference
            Quaternion qrl = Quaternion.FromToRotation(headingL, Vector3.forward);//Leg right reference

            // Re-expresses each leg heading relative to the body heading: with body heading +Z and
            // headingR along +X, qll turns +X onto +Z (a -90 degree yaw) and carries +Z to
            // (-1,0,0), so Forwardangle returns -π/2.
            headingR = Quaternion.Inverse(qref) * qll * Vector3.forward;
            headingL = Quaternion.Inverse(qref) * qrl * Vector3.forward;

            Vector3[] values_rotation = new Vector3[ml_addr.Length];
            float[] values_tensor = new float[2];
            Vector3[] values_up = new Vector3[ml_addr.Length];
            Vector3[] values_acceleration = new Vector3[ml_addr.Length];
            Vector3[] values_gyro = new Vector3[ml_addr.Length];
            byte[] address = new byte[ml_addr.Length];
            Vector3 gravity = new Vector3(0, -1, 0);
            Vector3 gravity2 = new Vector3(0, 0, -1);
            Vector3 stackheight = Vector3.zero;
            for (int i = 0; i < frame.Size; i++)
            {
                // Sensors whose address is not in ml_addr are skipped.
                if (ml_trySlot(frame.sensors[i].addr, out var index))
                {

                    Quaternion q = qref;
                    if (frame.sensors[i].Link > 0)
                    {
                        //Limbs follow local limb forward
                        if (frame.sensors[i].Branch == Branch.Left)
                        {
                            q = qll;
                        }
                        if (frame.sensors[i].Branch == Branch.Right)
                        {
                            q = qrl;
                        }
                    }

                    if (limitsettings.HostileEnvironment)
                    {
                        q = calibrations[i].World * q;
                    }
                    var qa = q * frame.sensors[i].UnityQuaternion * calibrations[i].rotationOffset;//Sensor calibrateds to Smartsuit(Posture)-calibrated
                    address[index] = frame.sensors[i].addr;
                    int link = frame.sensors[i].Link;
                    // Stores where the calibrated sensor's down and -Z axes point in the reference
                    // frame.
                    values_rotation[index] = qa * gravity;
                    values_up[index] = qa * gravity2;
                    // Acceleration is only turned into the reference heading; the calibration
                    // offset is not applied.
                    values_acceleration[index] = q * frame.sensors[i].UnityAcceleration;
                    if (frame.sensors[i].AccelOverflow)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            // Saturates each component of an overflowed reading to ±2; a component
                            // of exactly 0 becomes +2 because Mathf.Sign(0) is 1.
                            values_acceleration[index][j] = Mathf.Sign(values_acceleration[index][j]) * 2f;
                        }
                    }
                    var la = frame.sensors[i].gyro;
                    // The gyro's X is negated and the result is expressed in the calibrated axes
                    // by undoing the offset.
                    values_gyro[index] = UnityEngine.Quaternion.Inverse(calibrations[i].rotationOffset) * new UnityEngine.Vector3(-la.x, la.y, la.z);

                    if (mirrorPose)
                    {
                        // Reflects the sample across the X = 0 plane: vectors lose their X sign,
                        // the quaternion's y and z components flip, and angular velocity, as an
                        // axial vector, flips y and z once in world space before being taken back
                        // into the mirrored local frame.
                        var ax = qa * values_gyro[index];
                        qa.y *= -1;
                        qa.z *= -1;
                        values_rotation[index].x *= -1;
                        values_up[index].x *= -1;
                        values_acceleration[index].x *= -1;
                        ax.y *= -1;
                        ax.z *= -1;
                        values_gyro[index] = UnityEngine.Quaternion.Inverse(qa) * ax;
                    }

                    // The drawing stack restarts at every sensor with link 0.
                    if (link == 0)
                    {
                        stackheight = Vector3.zero;
                    }
                    // stackheight only places the debug drawings; it does not feed the output
                    // values.
                    switch (address[index])
                    {
                        case 0x40:
                            stackheight += Vector3.up;
                            break;
                        case 0x1:
                            stackheight += Vector3.Cross(qa * calibrations[i].forward, qa * calibrations[i].up).normalized * 0.25f;
                            break;
                        case 0x81:
                            stackheight += UnityEngine.Vector3.Cross(qa * calibrations[i].forward, qa * calibrations[i].up).normalized * -0.25f;
                            break;
                    }
                    Color dCol = Color.white;

                    if (frame.sensors[i].Branch == Branch.Left || frame.sensors[i].Branch == Branch.Center)
                    {
                        dCol = Color.green;
                    }
                    if (frame.sensors[i].Branch == Branch.Right || frame.sensors[i].Branch == Branch.Top)
                    {
                        dCol = Color.blue;
                    }
                    if (debugdraw)
                    {
                        UnityEngine.Debug.DrawLine(origin + stackheight, origin + stackheight + values_rotation[index], Color.Lerp(dCol, Color.yellow, (link) / ((float)4)));
                        UnityEngine.Debug.DrawLine(origin + stackheight, origin + stackheight + values_up[index] * 0.25f, Color.Lerp(dCol, Color.red, (link) / ((float)4)));
                        UnityEngine.Debug.DrawLine(origin + stackheight, origin + stackheight + qa * Vector3.left * 0.4f, Color.magenta);
                        Jalvorix.Draw.Circle(origin + stackheight, qa * values_gyro[index], Mathf.Clamp01(values_gyro[index].magnitude * 0.1f) * 0.2f, Color.red, 24);

                        UnityEngine.Debug.DrawRay(origin + stackheight, UnityEngine.Vector3.ClampMagnitude(qa * values_gyro[index] * 0.2f, 0.5f), Color.red);
                        UnityEngine.Debug.DrawRay(origin + stackheight, values_acceleration[index] * 0.1f, Color.green);

                        var vel = qa * values_gyro[index];
                        var hw = qa * calibrations[i].forward;//swingingdirection
                        hw *= 1 / Mathf.Abs(vel.y);
                        hw.y = 0;
                        headingC += hw;
                        stackheight += values_rotation[index];
                    }
                }
            }

            // Swing arcs are drawn one unit below the origin.
            stackheight = Vector3.zero;
            stackheight += Vector3.down;

            // Mirroring reverses the sign of both leg headings before their angles are taken.
            if (mirrorPose)
            {
                headingR.x *= -1;
                headingL.x *= -1;
            }
            values_tensor[0] = Forwardangle(headingR);
            values_tensor[1] = Forwardangle(headingL);
            if (debugdraw)
            {
                Draw.Arc(origin + stackheight, Vector3.up, Vector3.forward, 1, (values_tensor[0]) * Mathf.Rad2Deg, Color.green, 12);
                Draw.Arc(origin + stackheight, Vector3.up, Vector3.forward, 1.01f, (values_tensor[1]) * Mathf.Rad2Deg, Color.blue, 12);
                UnityEngine.Debug.DrawRay(origin + stackheight, Vector3.forward, Color.magenta);
                UnityEngine.Debug.DrawRay(origin + stackheight, headingR, Color.green);
                UnityEngine.Debug.DrawRay(origin + stackheight, headingL * 1.01f, Color.blue);
            }

            //Mirrored version come here
            if (mirrorPose)
            {
                for (int i = 0; i < ml_addr.Length; i++)
                {
                    int index = i * 3 * 4;
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j] = values_acceleration[ml_mirror_index[i]][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 3] = values_gyro[ml_mirror_index[i]][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 6] = values_rotation[ml_mirror_index[i]][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 9] = values_up[ml_mirror_index[i]][j];
                    }
                }
                // The mirrored output also swaps the two swing angles, matching its swapped slots.
                values[values.Length - 2] = values_tensor[1];
                values[values.Length - 1] = values_tensor[0];
            }
            else
            {
                for (int i = 0; i < ml_addr.Length; i++)
                {
                    int index = i * 3 * 4;
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j] = values_acceleration[i][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 3] = values_gyro[i][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 6] = values_rotation[i][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 9] = values_up[i][j];
                    }
                }
                // The swing angles go at Length-2 and Length-1, matching the titles.
                values[values.Length - 2] = values_tensor[0];
                values[values.Length - 1] = values_tensor[1];
            }
            return values;
        }


        /// <summary>
        /// 19 slots of 9 values, 171 in total, with no swing values.
        /// </summary>
        int ml_valuesize2 => ml_addr.Length * 3 * 3;
        public string[] NormalizedValueTitles2()
        {
            string[] titles = new string[ml_valuesize2];
            string[] coordinates = new string[] { ".x", ".y", ".z" };
            for (int i = 0; i < ml_addr.Length; i++)
            {
                // Each slot spans 9 entries: acceleration at 0-2, gyro at 3-5 and the three-number
                // orientation at 6-8.
                int index = i * 3 * 3;
                string addr = ml_addr[i].ToString();
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j] = addr + "accel" + coordinates[j];
                }
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j + 3] = addr + "gyro" + coordinates[j];
                }
                for (int j = 0; j < 3; j++)
                {
                    titles[index + j + 6] = addr + "euler" + coordinates[j];
                }
            }
            return titles;
        }
        /// <summary>
        /// Returns 171 values in the ml_addr slot layout of NormalizedValueTitles2: acceleration,
        /// gyro (local or world, set by gyrolocalspace) and orientation relative to each sensor's
        /// T-pose rotation in the form made by Peuler. A calibration size that differs from the
        /// frame logs an error and returns an empty array.
        /// </summary>
        public float[] NormalizeBodyFrame2(ref Frame frame, bool debugdraw = false, bool mirrorPose = false, bool gyrolocalspace = false)
        {
            float[] values = new float[ml_valuesize2];

            Vector3 heading_Sum = Vector3.zero;
            Vector3 rootFw = Vector3.zero;

            //Determine general forward
            if (calibrations.Length != frame.Size)
            {
                Debug.LogError("No calibrations");
                return new float[] { };
            }
            for (int i = 0; i < frame.Size; i++)
            {
                switch (frame.sensors[i].addr)
                {
                    case 0x00://Pelvis
                        {
                            // World yaw is applied to the heading only in hostile mode.
                            if (limitsettings.HostileEnvironment)
                            {
                                rootFw += HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                            }
                            else
                            {
                                rootFw += HeadingForward(frame.sensors[i].UnityQuaternion, i);
                            }
                        }

                        break;
                    case 0x80://Spinetop
                        {
                            if (limitsettings.HostileEnvironment)
                            {
                                rootFw += HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                            }
                            else
                            {
                                rootFw += HeadingForward(frame.sensors[i].UnityQuaternion, i);
                            }
                            break;
                        }
                    case 0xA0://Heading
                        {
                            if (limitsettings.HostileEnvironment)
                            {
                                rootFw += HeadingForward(calibrations[i].World * frame.sensors[i].UnityQuaternion, i);
                            }
                            else
                            {
                                rootFw += HeadingForward(frame.sensors[i].UnityQuaternion, i);
                            }
                        }
                        break;
                }
            }
            // Heading from addresses 0x00, 0x80 and 0xA0, flattened and normalised; it feeds the
            // debug ray drawn next.
            rootFw.Normalize();
            heading_Sum = rootFw;
            Debug.DrawRay(Vector3.zero, heading_Sum, Color.magenta);

            Quaternion qref = Quaternion.FromToRotation(heading_Sum, Vector3.forward);//Pelvis reference (only for rotations)
            qref = Quaternion.identity;

            Vector3[] values_rotation = new Vector3[ml_addr.Length];
            Vector3[] values_acceleration = new Vector3[ml_addr.Length];
            Vector3[] values_gyro = new Vector3[ml_addr.Length];
            byte[] address = new byte[ml_addr.Length];
            Vector3 offsetFromSensor = Vector3.left * -2;
            Vector3 handrefheight = offsetFromSensor;
            for (int i = 0; i < frame.Size; i++)
            {
                if (ml_trySlot(frame.sensors[i].addr, out var index))
                {

                    Quaternion q = qref;

                    if (limitsettings.HostileEnvironment)
                    {
                        q = calibrations[i].World * q;
                    }
                    var qa = q * frame.sensors[i].UnityQuaternion * calibrations[i].rotationOffset;//Sensor calibrateds to Smartsuit(Posture)-calibrated
                    address[index] = frame.sensors[i].addr;
                    // Orientation is measured relative to the T-pose rotation of the sensor's bone
                    // and packed into three numbers by Peuler.
                    values_rotation[index] = Peuler(UnityEngine.Quaternion.Inverse(calibrations[i].initialRotation) * qa);
                    values_acceleration[index] = q * frame.sensors[i].UnityAcceleration;
                    if (frame.sensors[i].AccelOverflow)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            values_acceleration[index][j] = Mathf.Sign(values_acceleration[index][j]) * 2f;
                        }
                    }

                    var la = frame.sensors[i].gyro;
                    // Gyro with X negated, expressed in the calibrated axes; gyrolocalspace keeps
                    // it there, otherwise qa turns it into world space.
                    var clear = UnityEngine.Quaternion.Inverse(calibrations[i].rotationOffset) * new UnityEngine.Vector3(-la.x, la.y, la.z);
                    if (gyrolocalspace)
                    {
                        values_gyro[index] = clear;
                    }
                    else
                    {
                        values_gyro[index] = qa * clear;
                    }


                    //Draw
                    if (debugdraw)
                    {
                        // Picks a start point per chain root so each chain is drawn as its own
                        // stack of segments.
                        switch (address[index])
                        {
                            case 0x00:
                                handrefheight = offsetFromSensor + Vector3.left * 0.15f;
                                break;
                            case 0x80:
                                handrefheight = offsetFromSensor + Vector3.left * -0.15f;
                                break;
                            case 0x20:
                                handrefheight = offsetFromSensor + Vector3.left * 0.15f + Vector3.up;
                                break;
                            case 0x60:
                                handrefheight = offsetFromSensor + Vector3.left * -0.15f + Vector3.up;
                                break;
                            case 0x40:
                                handrefheight = offsetFromSensor + Vector3.up * 1.25f;
                                break;
                        }
                        var unirot2 = qa;
                        var unigy2 = unirot2 * Vector3.down;
                        var unioffvec = handrefheight + unigy2 / 2;
                        UnityEngine.Debug.DrawRay(handrefheight, unigy2, Color.yellow);
                        UnityEngine.Debug.DrawRay(handrefheight, unirot2 * Vector3.forward * 0.25f, Color.blue);
                        UnityEngine.Debug.DrawRay(handrefheight, unigy2, Color.cyan);
                        UnityEngine.Debug.DrawRay(handrefheight, unirot2 * Vector3.forward * 0.25f, Color.green);
                        UnityEngine.Debug.DrawRay(unioffvec, values_gyro[index], Color.magenta * 0.25f);
                        DrawComponents(unioffvec, values_gyro[index]);
                        handrefheight += unigy2;
                    }

                    // Reflects across X = 0. The orientation triple flips x and z; the gyro is
                    // taken in world space first, flips y and z as an axial vector, and is then
                    // either kept in world space or taken back into the mirrored local frame.
                    if (mirrorPose)
                    {
                        var ax = qa * values_gyro[index];
                        if (!gyrolocalspace) ax = values_gyro[index];
                        qa.y *= -1;
                        qa.z *= -1;
                        values_rotation[index].z *= -1;
                        values_rotation[index].x *= -1;
                        values_acceleration[index].x *= -1;
                        ax.y *= -1;
                        ax.z *= -1;
                        if (gyrolocalspace)
                        {
                            values_gyro[index] = UnityEngine.Quaternion.Inverse(qa) * ax;

                        }
                        else
                        {
                            values_gyro[index] = ax;
                        }
                    }
                }
            }




            //Mirrored version come here
            if (mirrorPose)
            {
                for (int i = 0; i < ml_addr.Length; i++)
                {
                    int index = i * 3 * 3;
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j] = values_acceleration[ml_mirror_index[i]][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 3] = values_gyro[ml_mirror_index[i]][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 6] = values_rotation[ml_mirror_index[i]][j];
                    }
                }
            }
            else
            {
                for (int i = 0; i < ml_addr.Length; i++)
                {
                    int index = i * 3 * 3;
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j] = values_acceleration[i][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 3] = values_gyro[i][j];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        values[index + j + 6] = values_rotation[i][j];
                    }
                }
            }

            return values;
        }


        /// <summary>
        /// Draws the X component along world left, so a positive x is drawn toward -X, with Y and Z
        /// along their own axes.
        /// </summary>
        void DrawComponents(Vector3 position, Vector3 vector)
        {
            UnityEngine.Debug.DrawRay(position, UnityEngine.Vector3.left * vector.x, Color.red);
            UnityEngine.Debug.DrawRay(position, UnityEngine.Vector3.up * vector.y, Color.green);
            UnityEngine.Debug.DrawRay(position, UnityEngine.Vector3.forward * vector.z, Color.blue);
        }
        /// <summary>
        /// Rebuilds a rotation from Peuler's three numbers: the x and y values give the tilt
        /// direction (measured from Vector2.down) and the tilt size in radians, and z adds a twist
        /// about Y.
        /// </summary>
        Quaternion Peuler(Vector3 euler)
        {
            float heading = Vector2.SignedAngle(euler, Vector2.down);
            float inclination = ((Vector2)euler).magnitude * Mathf.Rad2Deg;
            if (float.IsNaN(inclination))
            {
                inclination = 180;
            }

            Vector3 sagital = Quaternion.Euler(inclination, heading, 0) * UnityEngine.Vector3.down;
            Quaternion frontalRotation = Quaternion.FromToRotation(UnityEngine.Vector3.down, sagital) * Quaternion.Euler(0, euler.z * Mathf.Rad2Deg, 0);
            return frontalRotation;
        }
        /// <summary>
        /// Packs a rotation into three numbers: the horizontal direction of its tilted down axis
        /// scaled by the tilt angle in radians, then the twist angle in radians of its forward once
        /// the tilt is removed. The identity gives (0,0,0); Euler(90,0,0) tips down to (0,0,-1) and
        /// gives (0, -1.571, 0).
        /// </summary>
        Vector3 Peuler(Quaternion quat)
        {
            Vector3 sagittal = quat * UnityEngine.Vector3.down;
            Vector3 t = quat * UnityEngine.Vector3.forward;

            float inclination = Mathf.Acos(Vector3.Dot(sagittal, Vector3.down));
            Vector2 fwdback = new Vector2(sagittal.x, sagittal.z).normalized * inclination;
            if (float.IsNaN(fwdback.x))
            {
                fwdback.x = Mathf.PI / 2;
                fwdback.y = Mathf.PI / 2;
            }
            // Removing the tilt with the smallest rotation leaves only the twist, read as the
            // signed horizontal angle of forward from +Z.
            Quaternion r = Quaternion.FromToRotation(sagittal, Vector3.down);
            Vector3 frontend = r * t;
            float rotangle = Vector3.SignedAngle(Vector3.forward, new Vector3(frontend.x, 0, frontend.z), Vector3.up) * Mathf.Deg2Rad;

            return new Vector3(fwdback.x, fwdback.y, rotangle);
        }

        /// <summary>
        /// Unpacks a NormalizeBodyFrame2 array back into per-slot vectors and draws each slot's
        /// rebuilt orientation and gyro as chained segments; an array of any other length is logged
        /// and ignored.
        /// </summary>
        public void DebugDrawNormalized2(float[] values)
        {
            if (values.Length != ml_valuesize2)
            {
                Debug.Log("Value size missmatch");
                return;
            }
            //Split
            Vector3[] values_rotation = new Vector3[ml_addr.Length];
            Vector3[] values_acceleration = new Vector3[ml_addr.Length];
            Vector3[] values_gyro = new Vector3[ml_addr.Length];
            for (int i = 0; i < ml_addr.Length; i++)
            {
                int index = i * 3 * 3;
                for (int j = 0; j < 3; j++)
                {
                    values_acceleration[i][j] = values[index + j];
                }
                for (int j = 0; j < 3; j++)
                {
                    values_gyro[i][j] = values[index + j + 3];
                }
                for (int j = 0; j < 3; j++)
                {
                    values_rotation[i][j] = values[index + j + 6];
                }
            }

            Vector3 origin = Vector3.left * 3;
            Vector3 handrefheight = origin;
            for (int i = 0; i < ml_addr.Length; i++)
            {
                byte addr = ml_addr[i];
                switch (addr)
                {
                    case 0x00:
                        handrefheight = origin + Vector3.left * 0.15f;
                        break;
                    case 0x80:
                        handrefheight = origin + Vector3.left * -0.15f;
                        break;
                    case 0x20:
                        handrefheight = origin + Vector3.left * 0.15f + Vector3.up;
                        break;
                    case 0x60:
                        handrefheight = origin + Vector3.left * -0.15f + Vector3.up;
                        break;
                    case 0x40:
                        handrefheight = origin + Vector3.up * 1.25f;
                        break;
                }
                // Rebuilds the orientation by undoing Peuler and reapplying the initial rotation
                // of calibration entry i.
                var unirot2 = calibrations[i].initialRotation * Peuler(values_rotation[i]);
                var unigy = values_gyro[i];
                var unigy2 = unirot2 * Vector3.down;
                var unioffvec = handrefheight + unigy2 / 2;

                UnityEngine.Debug.DrawRay(handrefheight, unigy2, Color.cyan);
                UnityEngine.Debug.DrawRay(handrefheight, unirot2 * Vector3.forward * 0.25f, Color.green);
                UnityEngine.Debug.DrawRay(unioffvec, unigy, Color.magenta * 0.25f);
                DrawComponents(unioffvec, unigy);

                handrefheight = handrefheight + unigy2;
            }
        }



        /// <summary>
        /// Array of count identity quaternions, where new Quaternion[count] alone would hold
        /// all-zero quaternions.
        /// </summary>
        static Quaternion[] Quatarray(int count)
        {
            Quaternion[] quats = new Quaternion[count];
            for (int i = 0; i < quats.Length; i++)
            {
                quats[i] = Quaternion.identity;
            }
            return quats;
        }

    }
}
