/*
 * Drives a golf club prop and the golfer's grip from a sensor on the glove, rather than filtering
 * generic data. OnTPoseFrame finds the club sensor and stores a heading correction in
 * `calibration.world`. On each frame, AfterFrame then applies the body calibration, grounds the
 * pelvis against the left foot, turns the club by the sensor's rotation, and poses the right arm
 * with IK onto the club handle. AfterFrame also records per-frame gyro statistics for the timeline
 * and club end points for a debug trail. Start must run before any frame, because it sizes both
 * caches and fetches the club and anchor transforms used throughout.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    using System.Linq;
    using Jalvorix.Smartsuit.Kinematics;
    using UnityEngine;
    using global::Studio.Scripts.Definitions.Performance;

    public class GolfPoseFilter : Filter
    {
        /// <summary>
        /// Club length in centimetres, converted to metres by `length`. The result scales the club
        /// model and sets the drawn shaft length, e.g. 97 becomes 0.97 m.
        /// </summary>
        [FilterParam(Title = "Length (cm)", SupportsLive = true)]
        public float lengthinCm = 97;

        /// <summary>
        /// 1 selects the right-hand socket and ring 1 in the sensor search. Any other value selects
        /// the left socket and ring 3. Awake forces this to 1.
        /// </summary>
        [FilterParam(Title = "Handedness", Options = new string[] { "Left", "Right" }, SupportsLive = true)]
        public int hand = 0;

        [FilterParam(Title = "Club", Options = new string[] { "6 Iron" }, SupportsLive = true)]
        public int propType = 0;

        /// <summary>
        /// Extra roll in degrees about Z, applied after the fixed 90° X turn when club_q is built.
        /// </summary>
        [FilterParam(Title = "Rotation", SupportsLive = true)]
        public float club_rotation = 0;

        /// <summary>
        /// Only matters when the target lies beyond full arm length but within tolerance. In that
        /// case the extra flag is passed to IKTools.Pose.
        /// </summary>
        [FilterParam(Title = "Use Shoulder", SupportsLive = true)]
        public bool forcegrip = false;

        /// <summary>
        /// When set, the left hand is not carried along with the club's rotation change, and the
        /// right handle rotation is rebuilt around the shaft direction.
        /// </summary>
        [FilterParam(Title = "LooseGrip", SupportsLive = true)]
        public bool loosegrip = false;

        /// <summary>
        /// Copied into calibration.SpineUseShoulders at the start of every frame.
        /// </summary>
        [FilterParam(Title = "Chest Experiment", SupportsLive = true)]
        public bool cheshtexp = false;
        private float length => (lengthinCm / 100.0f);

        private bool usecluboffset = false;
        private Transform club;//club transform
        private Transform LeftAnchor = null;
        private Transform RightAnchor = null;
        Transform Lefthand => FilteredActor.Kinematic.LeftArm.end;
        Transform Righthand => FilteredActor.Kinematic.RightArm.end;
        PropSocket Prophand => hand == 1 ? PropSocket.RightHand : PropSocket.LeftHand;
        /// <summary>
        /// World positions of the club's far end, one per frame. They are written only during
        /// playback and drawn as a trail by UpdateAlways.
        /// </summary>
        public Vector3[] clubCache;
        /// <summary>
        /// Latest club world rotation. It persists between frames, so the debug rays keep using the
        /// last value when no club sensor is present.
        /// </summary>
        private Quaternion club_q;

        public override bool IsPreprocessable => false;
        /// <summary>
        /// Initialised in Start, given its reference in OnTPoseFrame, and applied to every frame in
        /// AfterFrame.
        /// </summary>
        [StudioSerializable]
        private BodyCalibration calibration;

        private int clubindex;
        public override void Awake()
        {
            base.Awake();
            // Runs after base.Awake, so it overrides the field default of 0.
            hand = 1;//default to right hand
        }
        /// <summary>
        /// Per-frame timeline data for GetColumnColor: x is the gyro overflow flag, y is the scaled
        /// peak gyro rate.
        /// </summary>
        private Vector3[] cache;
        public Quaternion clubworld = Quaternion.identity;
        protected override void Start()
        {
            base.Start();
            // Indexed by currentFrame, so frame numbers must stay below TotalFrames.
            cache = new Vector3[TotalFrames];
            // The socket is chosen from `hand` here only. Changing Handedness later does not fetch
            // a different club transform.
            club = FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().GetProp(Prophand, PropType.Hybrid).transform;
            LeftAnchor = FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().GetLeftAnchor();
            RightAnchor = FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().GetRightAnchor();
            clubCache = new Vector3[TotalFrames];
            calibration.Init(FilteredActor.Actor);
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }

        protected override void OnTPoseFrame(Studio.CalibrationPoseFrame tPoseFrame)
        {
            base.OnTPoseFrame(tPoseFrame);

            Frame frame = tPoseFrame.Frame;

            BodyCalibration.Pose pose = tPoseFrame.pose.ToBodyPose();

            int clubi_s = Indexofclubsensor(ref frame);

            bool validclub = clubi_s > 0;


            if (validclub)
            {
                // Takes the sensor's -Y and -Z axes and keeps whichever is closer to vertical. For
                // example, if |−Y·up| = 0.2 and |−Z·up| = 0.9, then −Z is used.
                var a_up = frame.sensors[clubi_s].UnityQuaternion * new Vector3(0, -1, 0);
                var a_forward = frame.sensors[clubi_s].UnityQuaternion * new Vector3(0, 0, -1);
                float a_alignment_up = Mathf.Abs(Vector3.Dot(a_up, Vector3.up));
                if (Mathf.Abs(Vector3.Dot(a_forward, Vector3.up)) > a_alignment_up)
                {
                    a_up = a_forward;
                }
                // The inverse look rotation along that axis cancels its heading at T-pose.
                // AfterFrame multiplies this in front of every later club sensor rotation.
                var q_up = Quaternion.Inverse(Quaternion.LookRotation(a_up.normalized, Vector3.up));
                calibration.world = q_up;
            }

            calibration.SetReference(ref frame, pose, !validclub);//purposefully backwards
                                                                  //Here we make sure the tpose is saved in T-pose live mode!
            FilteredActor.Actor.SetPostureChanged();
        }

        private int Indexofclubsensor_old(ref Frame frame)
        {
            // Older lookup that returns the first sensor matching a fixed per-hand address, or -1
            // when none matches.
            byte addr = (byte)(hand == 1 ? 0x25 : 0x65);
            for (int i = 0; i < frame.Size; i++)
            {
                if (frame.sensors[i].addr == addr)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Splits each address into ring = addr / 32 and port = addr % 32, then picks the highest
        /// port on the required ring. For example, addr 40 gives port 8, ring 1. Port 0 never
        /// qualifies because max_port starts at 0, equal ports keep the first sensor found, and -1
        /// is returned when none match.
        /// </summary>
        int Indexofclubsensor(ref Frame frame)
        {
            int max_port = 0;
            int required_ring = hand == 1 ? 1 : 3;
            int candidate = -1;
            for (int i = 0; i < frame.Size; i++)
            {
                byte addr = frame.sensors[i].addr;
                int port = Mathf.RoundToInt(addr % 32);
                int ring = Mathf.RoundToInt((addr - port) / 32);
                if (ring == required_ring && port > max_port)
                {
                    max_port = port;
                    candidate = i;
                }
            }

            return candidate;
        }
        Quaternion World => calibration.world;

        /// <summary>
        /// Order matters: calibration first, then grounding, then club and arm posing, which read
        /// the calibrated skeleton.
        /// </summary>
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            calibration.SpineUseShoulders = cheshtexp;
            calibration.Apply(ref frame);
            //Shift after calibration, to keep at 0
            Vector3 initialPost = FilteredActor.Kinematic.Pelvis.position;
            Transform feet = FilteredActor.Kinematic.LeftLeg.end;
            // Subtracts the left foot position from the pelvis and adds 0.08 up. For example,
            // pelvis (1,1,0) with foot (1.1,0.05,0.2) becomes (−0.1,1.03,−0.2).
            Vector3 updatedPost = initialPost - feet.position + new Vector3(0, 0.08f, 0);
            FilteredActor.Kinematic.Pelvis.position = updatedPost;



            int clubi_s = Indexofclubsensor(ref frame);

            //Control Hands
            if (clubi_s > 0)
            {
                // Empirically determined values to adjust glove orientation setups around a club'
                club_q = World * frame.sensors[clubi_s].UnityQuaternion * Quaternion.Euler(90, 0, club_rotation);
                // Prop and golf hand poses are reasserted on every frame while a club sensor is
                // found.
                FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(Prophand, PropType.Hybrid);
                FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetLeftHandPose("Golf", 1);
                FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetRightHandPose("Golf", 1);

                // Only the right-hand socket path poses the club and arm. The left path just
                // clears the right socket.
                if (Prophand == PropSocket.RightHand)
                {
                    FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.LeftHand, PropType.None);
                    // Must be computed before club.rotation is overwritten below, because it is
                    // the change from last frame's club rotation to the new one.
                    var deltaQ = club_q * Quaternion.Inverse(club.rotation);
                    if (!loosegrip)
                    {
                        Lefthand.rotation = deltaQ * Lefthand.rotation;//apply offset to the left hand
                    }
                    club.rotation = club_q;//applies the rotation to the club
                    // Loose grip faces the shaft direction, then turns about the resulting Y by
                    // the signed angle between the horizontal perpendicular of the shaft and the
                    // anchor's up, measured around the shaft.
                    Quaternion handle_q = loosegrip ? Quaternion.LookRotation(club.rotation * Vector3.forward) * Quaternion.Euler(0, Vector3.SignedAngle(Vector3.Cross(Vector3.up, club.rotation * Vector3.forward), RightAnchor.rotation * Vector3.up, club.rotation * Vector3.forward), 0) : club.rotation;
                    //MODIFIYING HANDLE ROTATION SO WE ONLY TWIST ALONG THE Z-AXIS 

                    club.parent.localScale = Vector3.one * (length / 0.85f);//Default size of golf club is 85cm
                    // Maps the right anchor's rotation onto the handle. Applying it to the
                    // anchor-to-hand offset yields the wrist target that puts the anchor at
                    // club.position.
                    Quaternion deltaRight = handle_q * Quaternion.Inverse(RightAnchor.rotation);
                    Quaternion rightHand_q = deltaRight * Righthand.rotation;
                    Vector3 delta = deltaRight * (RightAnchor.position - Righthand.position);
                    Vector3 rightHand_post = club.position - delta;

                    // The arm is posed only if the reach excess is under 0.15 and the target is
                    // within 0.3 of the current wrist. Otherwise the hand switches to the Straight
                    // pose and the arm keeps its calibrated pose.
                    float ReachDistance = IKTools.DistanceTo(FilteredActor.Kinematic.RightArm, rightHand_post);
                    float targetDist = Vector3.Distance(rightHand_post, FilteredActor.Kinematic.RightArm.end.position);
                    float ikMaxReach = IKTools.FullLength(FilteredActor.Kinematic.RightArm);
                    //*************This scope checks if the shoulder will stretch out of whack***************
                    if ((ReachDistance - ikMaxReach) < 0.15 && targetDist < 0.3)
                    {
                        if (ReachDistance > ikMaxReach && forcegrip)
                        {
                            IKTools.Pose(FilteredActor.Kinematic.RightArm, rightHand_post, rightHand_q, true);
                        }
                        else
                        {
                            IKTools.Pose(FilteredActor.Kinematic.RightArm, rightHand_post, rightHand_q);
                        }
                    }
                    else
                    {
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetRightHandPose("Straight", 1);
                        
                    }
                    // Point `length` metres along the club's forward axis from the club origin,
                    // stored for the trail.
                    Vector3 Back = (club.position + club_q * Vector3.forward * length);
                    if (FilteredActor.Actor.isPlayback)
                    {
                        clubCache[currentFrame] = Back;
                    }
                }

                else
                {
                    FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.RightHand, PropType.None);

                }
            }
            // Counts overflowing gyros and keeps the largest gyro magnitude across all sensors.
            int gcount = 0;
            float gmag = 0;
            for (var i = 0; i < frame.Size; i++)
            {
                if (frame.sensors[i].GyroOverflow)
                {
                    gcount++;
                }


                float gn = Mathf.Max(frame.sensors[i].gyro.magnitude);
                if (gn > gmag)
                {
                    gmag = gn;
                }
            }

            if (FilteredActor.Actor.isPlayback)//recording data
            {
                // x is 1 if any gyro overflowed. y is the peak rate in degrees per second divided
                // by 2000, e.g. 17.45 rad/s ≈ 1000°/s gives 0.5.
                cache[currentFrame] = new Vector3(gcount > 0 ? 1 : 0, gmag * Mathf.Rad2Deg / 2000.0f, 0);
            }

        }

        protected override void UpdateAlways()
        {
            // club stays null until Start assigns it.
            if (club == null) { return; }
            Debug.DrawLine(Lefthand.position, Righthand.position, Color.yellow);
            Debug.DrawLine(Lefthand.position, club.position, Color.magenta);
            Debug.DrawLine(Righthand.position, club.position, Color.cyan);
            Vector3 shaftbase = club.position;
            Debug.DrawRay(shaftbase, club_q * Vector3.forward * length, Color.blue);
            Debug.DrawRay(shaftbase, club_q * Vector3.up * 0.2f, Color.green);
            Debug.DrawRay(shaftbase, club_q * Vector3.right * 0.1f, Color.red);

            // Draws 25 segments centred on the current frame. With n_frames / 2 = 12 and
            // CurrentFrame 3, the start index −9 is clamped to 0.
            int n_frames = 25;

            // Live mode writes no clubCache entries, so the trail is skipped.
            if (FilteredActor.Actor.isLive) { return; }
            for (uint i = 0; i < n_frames; i++)
            {
                int frameA = Mathf.Clamp((int)(CurrentFrame - n_frames / 2 + i), 0, clubCache.Length - 1);
                int frameB = Mathf.Clamp((int)(CurrentFrame - n_frames / 2 + i + 1), 0, clubCache.Length - 1);
                Debug.DrawLine(clubCache[frameA], clubCache[frameB], Color.yellow);

            }
        }

        /// <summary>
        /// Disabling and destroying share OnRemove, so the prop and hand poses are reset either
        /// way.
        /// </summary>
        public override void OnFilterDisabled()
        {
            OnRemove();
            
        }
        protected override void OnDestroy()
        {

            OnRemove();
        }

        /// <summary>
        /// Clears both sockets regardless of handedness and returns both hands to the Straight
        /// pose.
        /// </summary>
        protected override void OnRemove()
        {
            Debug.Log("Removing golf");
            FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.RightHand, PropType.None);
            FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.LeftHand, PropType.None);
            FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetLeftHandPose("Straight", 1);
            FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetRightHandPose("Straight", 1);
        }
        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            return 1f;
        }
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            // Alpha is the vector's magnitude, so frames with no overflow and a low peak render
            // faint.
            Vector3 val = cache[GetFrameByRelativeTime(relativeColumn)];
            return new Color(val.x, val.y, val.z, val.magnitude);
        }
    }
}
