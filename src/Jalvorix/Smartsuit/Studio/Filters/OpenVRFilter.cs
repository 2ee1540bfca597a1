/*
 * Moves an actor's hips to follow VR controller or tracker poses, and with trackers also poses the
 * legs by IK. In live mode UpdateAlways pushes each sample into a 100-slot ring buffer, and
 * AlignToWorld, called from AfterFrame, reads a sample delayed by timeLag milliseconds. In
 * playback it samples recorded controller data offset by recordingLag instead. AlignToWorld also
 * eases the shared yaw correction world toward the heading implied by the devices, then applies it
 * either to the device poses or to the avatar values. Start must run before the first frame so
 * that world and hips are set.
 */
using System;
using Jalvorix.Smartsuit.Kinematics;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class OpenVRFilter : Filter
    {
        [FilterParam(Title = "SuitDelay", SupportsLive = true)]
        public int timeLag = 50;
        [FilterParam(Title = "Recording Offset", SupportsLive = false)]
        public int recordingLag = -220;

        [FilterParam(Title = "Vertical Motion", SupportsLive = true)]
        public bool VerticalMotion = true;
        [FilterParam(Title = "Continuous World Cal.", SupportsLive = true)]
        public bool continuousWorld = true;
        [FilterParam(Title = "Frame Lag")]
        public int frameLag = 0;

        [FilterParam(Title = "Vive Tracker", SupportsLive = true)]
        public bool UseViveTrackers = true;
        [FilterParam(Title = "Vive Feet", SupportsLive = true)]
        public bool UseViveFeetTrackers = true;
        [FilterParam(Title = "Studio Forward", SupportsLive = true)]
        public bool UseStudioWorld = true;       
        [FilterParam(Title = "Swap Trackers", SupportsLive = true)]
        public bool UseOdd = false;

        [FilterParam(Title = "LeftHand Tracker", Options = new string[] { "Left Controller", "Right Controller", "Tracker One", "Tracker Two" }, SupportsLive = true)]
        public int lefthand_id;
        [FilterParam(Title = "Back Tracker", Options = new string[] { "Left Controller", "Right Controller", "Tracker One", "Tracker Two" }, SupportsLive = true)]
        public int Back_id = 2;
        [FilterParam(Title = "RightHand Tracker", Options = new string[] { "Left Controller", "Right Controller", "Tracker One", "Tracker Two" }, SupportsLive = true)]
        public int righthand_id = 1;
        [FilterParam(Title = "LeftFoot Tracker", Options = new string[] { "Left Controller", "Right Controller", "Tracker One", "Tracker Two" }, SupportsLive = true)]
        public int leftfoot_id = 2;
        [FilterParam(Title = "RightFoot Tracker", Options = new string[] { "Left Controller", "Right Controller", "Tracker One", "Tracker Two" }, SupportsLive = true)]
        public int rightfoot_id = 3;

        Transform hips;
        /// <summary>
        /// Yaw correction between device space and avatar space, eased a little each frame and
        /// reset to identity in Start.
        /// </summary>
        public Quaternion world;
        public Vector3 positionoffset;

        public override Color GetCurveColor(int i) => new Color(0.55f,0.5f,0.5f,1);

        public override int CurveCount => 3;

        /// <summary>
        /// Names the three curves; any other index yields "e".
        /// </summary>
        public override string GetCurveName(int i) => i == 0 ? "L" : i == 1 ? "R" : i == 2 ? "H" : "e";

        private Frame lastframe;

        public override bool IsPreprocessable => false;

        protected override void UpdateAlways()
        {
            // Samples are buffered only while the actor is live, and only GetDeviceframe reads
            // them.
            if (FilteredActor.Actor.isLive)
            {
                StoreVRframe();
            }
        }

        struct Motionframe
        { public Vector3 position; public Quaternion rotation;
            public static Motionframe Lerp(Motionframe a, Motionframe b, float t)
            {
                return new Motionframe
                {
                    position= Vector3.Lerp(a.position,b.position,t)
                    ,
                    rotation = Quaternion.Lerp(a.rotation,b.rotation,t)
                };
            }
        }

        struct Deviceframe
        {
            public float time;
            public Motionframe head, left, right;

            public static Deviceframe Lerp(Deviceframe a, Deviceframe b, float time)
            {
                // InverseLerp clamps to 0–1, so a time outside the pair yields one of the two
                // samples unchanged.
                float t = Mathf.InverseLerp(a.time, b.time, time);
                return new Deviceframe
                {
                    time = Mathf.Lerp(a.time, b.time, t),
                    head = Motionframe.Lerp(a.head, b.head, t),
                    left = Motionframe.Lerp(a.left, b.left, t),
                    right = Motionframe.Lerp(a.right, b.right, t)
                };
            }
        }

        /// <summary>
        /// Ring of live samples: latestBufferEntry points at the newest slot, and vrbuffers counts
        /// every store made so far.
        /// </summary>
        Deviceframe[] vrBuffer = new Deviceframe[100];

        int vrbuffers;
        int latestBufferEntry;
        /// <summary>
        /// With Vive trackers on, the left and right devices are read from slots 3 and 4 instead of
        /// 1 and 2.
        /// </summary>
        int Tracker { get => UseViveTrackers ? 2 : 0; }

        void StoreVRframe()
        {
            // The index advances before writing, so latestBufferEntry always names the newest
            // sample and the oldest slot is the one overwritten.
            latestBufferEntry = (1 + latestBufferEntry) % vrBuffer.Length;
            vrBuffer[latestBufferEntry].time = UnityEngine.Time.time;
            vrBuffer[latestBufferEntry].left.position = VRControllers.trackers[1 + Tracker].position;
            vrBuffer[latestBufferEntry].right.position = VRControllers.trackers[2 + Tracker].position;
            vrBuffer[latestBufferEntry].left.rotation = VRControllers.trackers[1 + Tracker].rotation;
            vrBuffer[latestBufferEntry].right.rotation = VRControllers.trackers[2 + Tracker].rotation;
            vrbuffers++;
        }

        Deviceframe GetDeviceframe(int millisecondsoffset)
        {
            // For example, timeLag 50 at Time.time 10.0 seeks the pose from 9.95.
            float timestamp = (UnityEngine.Time.time - millisecondsoffset / 1000f);

            // The search runs only after more than 100 samples have been stored; before that, the
            // newest sample is returned.
            if (vrbuffers > vrBuffer.Length)
                for (int i = 0; i < vrBuffer.Length; i++)
                {
                    // Walks back from the newest slot to the first sample older than the target
                    // time.
                    int entry = (vrBuffer.Length + latestBufferEntry - i) % vrBuffer.Length;
                    if (vrBuffer[entry].time < timestamp)
                    {
                        if (i == 0)
                            return vrBuffer[entry];

                        int entrybefore = (entry + 1) % vrBuffer.Length;
                        // Interpolates between that older sample and the next newer slot. With
                        // samples at 9.94 and 9.96 and a target of 9.95, the factor is 0.5.
                        return Deviceframe.Lerp(vrBuffer[entry],vrBuffer[entrybefore],timestamp);
                    }
                }
            // Also reached when no buffered sample is older than the target time.
            return vrBuffer[latestBufferEntry];
        }

        Vector3 realleft, realright, leftwrist,rightwrist, averagehips;

        void AlignToWorld(int currentframe, float time)
        {
            // Curves 0 and 1 weight the two hip estimates in playback; live mode overrides both to
            // 1.
            var footWeight = Weight(NormalizedTime, 0);
            var handWeight = Weight(NormalizedTime, 1);
            var showController = Weight(NormalizedTime, 2);
            float weightsum = footWeight + handWeight;

            Vector3 wristpos_left = Vector3.zero;
            Vector3 wristpos_right = Vector3.zero;
            Quaternion wristrot_left = Quaternion.identity;
            Quaternion wristrot_right = Quaternion.identity;

            // For example, actor 1 without swap, or actor 0 with swap, is flipped. The right
            // device is then used as the back tracker and the feet forward axis is negated.
            var flip = (ActorIndex + (UseOdd ? 1 : 0)) % 2 == 1;
            if (FilteredActor.Actor.isLive == false)
            {
                // Playback samples the recorded controllers at time minus recordingLag; the
                // default of -220 reads 0.22 s ahead.
                var vr = VRControllersAt(time - recordingLag/1000f);

                wristpos_left = vr.trackers[1 + Tracker].position;
                wristpos_right = vr.trackers[2 + Tracker].position;

                wristrot_left = vr.trackers[1 + Tracker].rotation;
                wristrot_right = vr.trackers[2 + Tracker].rotation;
            }
            else
            {
                    var deviceframe = GetDeviceframe(timeLag);
                wristpos_left = deviceframe.left.position;
                wristpos_right = deviceframe.right.position;

                wristrot_left = deviceframe.left.rotation;
                wristrot_right = deviceframe.right.rotation;
                footWeight = 1f;
                handWeight = 1f;
                weightsum = 2f;
            }

            // Undoing the world yaw brings the device poses into the avatar's frame. When this is
            // off, the block further down rotates the avatar-side values by world instead.
            if (UseStudioWorld){
                var invWorld = Quaternion.Inverse(world);
                wristpos_left = invWorld * wristpos_left;
                wristpos_right = invWorld * wristpos_right;
                wristrot_left = invWorld * wristrot_left;
                wristrot_right = invWorld * wristrot_right;
            }

            // The hand offsets are in each device's local frame; the back offset is applied in the
            // chest's local frame.
            Vector3 lefthand_offset = new Vector3(-0.015f, -0.018f, -0.1f),
                righthand_offset = new Vector3(0.015f, -0.018f, -0.1f),
                back_offset = new Vector3(0f, -0.22f, -0.1f);

            leftwrist = wristpos_left + wristrot_left * lefthand_offset;
            rightwrist = wristpos_right + wristrot_right * righthand_offset;

            var delta = rightwrist - leftwrist;
            
            var everyday_avatar = FilteredActor.Actor.Bone(HumanBodyBones.LeftHand).position;
            var weird_avatar = FilteredActor.Actor.Bone(HumanBodyBones.RightHand).position;

            var spinetrans = FilteredActor.Actor.Bone(HumanBodyBones.Chest);
            var hipsposition = hips.position;
            var backtrackerpos = spinetrans.TransformPoint(back_offset);
            var avatarDelta = weird_avatar - everyday_avatar;

            // Heading is corrected every frame when continuousWorld is set, and otherwise only
            // during the first second. In that case the step is max(1 - Time, 0.01): at Time 0.3,
            // world moves 70% toward the target, so it settles quickly.
            if (continuousWorld || Time < 1f)
            {

                if (UseViveTrackers && UseViveFeetTrackers)
                {
                    // Avatar heading comes from the down axis of the averaged foot rotations, and
                    // device heading from the two trackers with the right one turned 180° about Y.
                    // Both are flattened onto XZ, so only yaw is corrected.
                    var avatarfwd = Quaternion.Lerp(FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot).rotation, FilteredActor.Actor.Bone(HumanBodyBones.RightFoot).rotation, 0.5f) * new Vector3(0, -1);
                    var actualfwd = Quaternion.Lerp(Quaternion.Euler(0f, 180f, 0f) * wristrot_right, wristrot_left, 0.5f) * (flip ? -Vector3.forward : Vector3.forward);
                    var fromToRotation = Quaternion.FromToRotation(new Vector3(avatarfwd.x, 0, avatarfwd.z), new Vector3(actualfwd.x, 0, actualfwd.z));
                    if (continuousWorld)
                    world = Quaternion.Lerp(world, fromToRotation, 0.01f);
                    else
                        world = Quaternion.Lerp(world, fromToRotation, Mathf.Max(1f - Time, 0.01f));
                }

                if (UseViveTrackers)
                {
                    var to = spinetrans.forward;
                    var from = (flip ? wristrot_right : wristrot_left) * -Vector3.forward;
                    var fromup = (flip ? wristrot_right: wristrot_left) * -Vector3.up;
                    // Applied only when the back device is upright, with its -forward nearly
                    // horizontal and its -up pointing mostly up. This can run after the feet block
                    // in the same frame, nudging world twice.
                    if (Mathf.Abs(from.y) < 0.7f && fromup.y > 0.7f)
                    {
                        var frText2 = Quaternion.FromToRotation(new Vector3(to.x, 0, to.z), new Vector3(from.x, 0, from.z));
                        if (continuousWorld)
                            world = Quaternion.Lerp(world, frText2, 0.01f);
                        else
                            world = Quaternion.Lerp(world, frText2, Mathf.Max(1f - Time, 0.01f));
                    }
                }
                else
                if (weightsum > 0 && Vector3.Distance(leftwrist, rightwrist) > 0.5f)
                {
                    var frText = Quaternion.FromToRotation(new Vector3(avatarDelta.x, 0, avatarDelta.z), new Vector3(delta.x, 0, delta.z));
                    world = Quaternion.Lerp(world,frText,0.01f);
                }
            }

            // Without studio-world mode, world rotates the hips transform and the avatar-side
            // positions instead of the devices.
            if (!UseStudioWorld)
            {
                hips.rotation = world * hips.rotation;
                everyday_avatar = world * everyday_avatar;
                weird_avatar = world * weird_avatar;
                hipsposition = world * hipsposition;
                backtrackerpos = world * backtrackerpos;
            }

            // Offsetting the hips by the gap between a device point and the avatar hand gives the
            // hips position that would put that hand on the device.
            var lwrist = leftwrist + hipsposition - everyday_avatar;
            var rwrist = rightwrist + hipsposition - weird_avatar;
            var bwrist = (flip ? wristpos_right : wristpos_left) + hipsposition - backtrackerpos;

            // Each foot tracker point is pulled back 0.08 along the tracker's forward before the
            // avatar foot is subtracted.
            var lsumtracker = (wristpos_left + wristrot_left * Vector3.forward * -0.08f) + hipsposition - FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot).position;
            var rsumtracker = (wristpos_right + wristrot_right * Vector3.forward * -0.08f) + hipsposition - FilteredActor.Actor.Bone(HumanBodyBones.RightFoot).position;
            var avglegs = (lsumtracker + rsumtracker) / 2f;
            // Height takes the lower of the two foot estimates; for example, 0.9 and 1.0 give 0.9.
            avglegs.y = Mathf.Min(lsumtracker.y, rsumtracker.y);

            // Weighted blend of the two hip estimates. When both weights are 0 in playback the
            // current hips position is kept.
            averagehips = weightsum > 0 ? (lwrist * footWeight + rwrist * handWeight) / weightsum : hipsposition;

            if (UseViveTrackers)
            {
                if (UseViveFeetTrackers)
                {
                    // With VerticalMotion off, the hips keep their current height and move only
                    // horizontally.
                    if (!VerticalMotion)
                        avglegs.y = hipsposition.y;
                    hips.position = avglegs;
                }
                else
                {
                    if (!VerticalMotion)
                        bwrist.y = hipsposition.y;
                    hips.position = bwrist;
                }
                // Legs are solved toward points 0.06 behind each tracker, in both the feet and the
                // back-tracker modes.
                IKTools.Pose(FilteredActor.Kinematic.LeftLeg, wristpos_left + wristrot_left* Vector3.forward* -0.06f);
                IKTools.Pose(FilteredActor.Kinematic.RightLeg, wristpos_right + wristrot_right * Vector3.forward * -0.06f);
            }
            else
            {
                if (!VerticalMotion)
                    averagehips.y = hipsposition.y;
                hips.position = averagehips;
            }

            var handsdelta1 = FilteredActor.Actor.Bone(HumanBodyBones.LeftHand).position;
            var handsdelta2 = FilteredActor.Actor.Bone(HumanBodyBones.RightHand).position;

            // The hand positions are read after the hips have moved, so they reflect the new pose.
            realleft = handsdelta1;
            realright = handsdelta2;
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            AlignToWorld(currentFrame, time);
        }

        protected override void Start()
        {
            world = Quaternion.identity;
            hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
        }


        protected override void Update()
        {
            // Draws each recorded tracker's forward (blue), up (green) and right (red) axes, 0.1
            // long, for the current playback time.
            var vr1 = VRControllersAt(Time - recordingLag / 1000f);
            var invworld = UseStudioWorld ? Quaternion.Inverse(world) : Quaternion.identity;
            for (int i = 0; i < vr1.trackers.Length; i++)
            {

            Debug.DrawRay(invworld * vr1.trackers[i].position, invworld*vr1.trackers[i].rotation * Vector3.forward  * 0.1f, Color.blue);
            Debug.DrawRay(invworld * vr1.trackers[i].position, invworld * vr1.trackers[i].rotation  * Vector3.up * 0.1f, Color.green);
            Debug.DrawRay(invworld * vr1.trackers[i].position, invworld * vr1.trackers[i].rotation  * Vector3.right * 0.1f, Color.red);
            }
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }
    }
}
