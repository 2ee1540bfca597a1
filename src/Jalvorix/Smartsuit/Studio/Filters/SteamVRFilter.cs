/*
 * Moves a live or recorded actor's hips so that a point on its chest bone follows one
 * SteamVR-tracked device, using the pose from timeLag milliseconds earlier. While the actor is
 * live, UpdateAlways stores a timestamped tracker pose in a 100-slot ring buffer, and AlignToWorld
 * reads it back at the lagged time. For recorded data, AlignToWorld asks VRControllersAt for the
 * lagged pose instead. The tracker is the slot whose connectionId matches the actor's HubID, and
 * it is looked up again whenever that match is lost. AlignToWorld also turns the shared world
 * rotation toward the tracker's heading, and AfterFrame can add a floor offset captured at the
 * T-pose.
 */
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [System.Serializable]
    public class SteamVRFilter : Filter
    {
        /// <summary>
        /// Lag in milliseconds. For example, 50 makes AlignToWorld use the tracker pose from 0.05 s
        /// before the current time.
        /// </summary>
        [FilterParam(Title = "SuitDelay ms", SupportsLive = true)]
        public int timeLag = 50;
        Frame lastframe;


        [FilterParam(Title = "Floor offset", SupportsLive = true)]
        public bool FlootOffset;

        [FilterParam(Title = "Vertical Motion", SupportsLive = true)]
        public bool VerticalMotion = true;

        private bool UseStudioWorld;

        [FilterParam(Title = "Continuous World Cal.", SupportsLive = true)]
        public bool continuousWorld = true;

        private Transform hips; // root transform
        /// <summary>
        /// Heading correction that AlignToWorld builds up and applies to the hips. Start resets it
        /// to identity.
        /// </summary>
        public Quaternion world;


        // Additional space tilt for optics
        public Vector3 SpaceTilt = Vector3.zero;

        public Vector3 positionoffset = Vector3.zero;

        /// <summary>
        /// Floor offsets indexed by tracker slot, each taken from the lowest toe height on a T-pose
        /// frame.
        /// </summary>
        public float [] trackerCalibrationOffsets = new float[18];

        bool updateTrackerOffset = false;

        /// <summary>
        /// Counts every stored frame. GetDeviceframe searches the buffer by time only once this
        /// count exceeds the buffer length.
        /// </summary>
        int vrbuffers;
        int latestBufferEntry = 0;

        private bool _isAttached = false;

        private struct Motionframe
        {
            public Vector3 position;
            public Quaternion rotation;

            /// <summary>
            /// Blends position and rotation with the same weight. If either position has an x of
            /// exactly zero, the result is the origin with identity rotation instead of a blend.
            /// </summary>
            public static Motionframe Lerp(Motionframe a, Motionframe b, float t)
            {
                if(a.position.x == 0 || b.position.x == 0) // why x? Should at least be y 
                {
                    return new Motionframe {
                        position = Vector3.zero,
                        rotation = Quaternion.identity, 
                    };
                }
                else
                {
                    return new Motionframe
                    {
                        position = Vector3.Lerp(a.position, b.position, t),
                        rotation = Quaternion.Lerp(a.rotation, b.rotation, t),
                    };
                }
                
            }
        }

        private struct Deviceframe
        {
            public float time;
            public Motionframe tracker;

            /// <summary>
            /// Turns the absolute time into a weight between the two sample times. For example,
            /// samples at 1.00 s and 1.02 s with time 1.005 give t = 0.25. InverseLerp clamps, so
            /// times outside the pair give a weight of 0 or 1.
            /// </summary>
            public static Deviceframe Lerp(Deviceframe a, Deviceframe b, float time)
            {
                float t = Mathf.InverseLerp(a.time, b.time, time);

                return new Deviceframe {
                    time = Mathf.Lerp(a.time, b.time, t),
                    tracker = Motionframe.Lerp(a.tracker, b.tracker, t),
                };

            }
        }

        Deviceframe[] vrBuffer = new Deviceframe[100];

        /// <summary>
        /// Slot of the matched tracker, or -1 before any match has been found.
        /// </summary>
        private int _tracker = -1;

        /// <summary>
        /// Builds a rotation from SpaceTilt.y alone. The x and z axes both get that vertical
        /// component, and up is their cross product. With SpaceTilt.y = 0 the axes are (1,0,0),
        /// (0,0,1) and (0,1,0), which gives identity.
        /// </summary>
        public Quaternion Tilt()
        {
            Vector3 x = new Vector3(1, SpaceTilt.y, 0).normalized;
            Vector3 z = new Vector3(0, SpaceTilt.y, 1).normalized;
            Vector3 y = Vector3.Cross(z, x);

            return Quaternion.LookRotation(z, y);
        }

        public override Color GetCurveColor(int i)
        {
            return new Color32(52, 108, 145, 255);
        }


        public override int CurveCount
        {
            get
            {
                return 1;
            }
        }

        public override string GetCurveName(int i)
        {
            return "";
        }

        public override bool IsPreprocessable
        {
            get
            {
                return false;
            }
        }

        protected override void UpdateAlways()
        {
            if (FilteredActor.Actor.isLive)
                StoreVRframe();
        }

        /// <summary>
        /// Scans 16 tracker slots and takes the first whose connectionId equals the actor's HubID.
        /// With no match, _isAttached is cleared and _tracker keeps its old value.
        /// </summary>
        void UpdateTracker()
        {
            SSRInfo.VRTransform vr = VRControllers;
            
            for (int i = 0; i < 16; i++)
            {
                if (vr.trackers[i].connectionId == FilteredActor.Actor.HubID)
                {
                    _tracker = i;
                    _isAttached = true;
                    return;
                }
            }

            _isAttached = false;
        }

        int Tracker
        {
            get
            {
                // The clamp turns the initial -1 into slot 0, so the trackers array can be indexed
                // before any match exists.
                return Mathf.Clamp(_tracker, 0, 16);
            }
        }

        void StoreVRframe()
        {
            // Advancing before writing keeps latestBufferEntry on the entry just written, which
            // GetDeviceframe treats as the newest.
            latestBufferEntry = (latestBufferEntry + 1)%vrBuffer.Length;

            vrBuffer[latestBufferEntry].time = UnityEngine.Time.time;

            SSRInfo.VRTransform vr = VRControllers;

            // Repeats the lookup when nothing is matched yet, or when the device in the cached
            // slot no longer belongs to this actor.
            if(!_isAttached || vr.trackers[Tracker ].connectionId != FilteredActor.Actor.HubID)
            {
                UpdateTracker();
            }

            vrBuffer[latestBufferEntry].tracker.position = vr.trackers[Tracker].position;
            vrBuffer[latestBufferEntry].tracker.rotation = vr.trackers[Tracker].rotation;

            vrbuffers++;
        }

        Deviceframe GetDeviceframe(int millisecondsoffset)
        {
            float time = UnityEngine.Time.time - (millisecondsoffset/1000f);

            // Until the buffer has wrapped, unwritten slots have time 0, so the search is skipped
            // and the newest sample is returned.
            if (vrbuffers > vrBuffer.Length)
            {
                for (int i = 0; i < vrBuffer.Length; i++)
                {
                    // Walks from the newest entry (i = 0) back to the oldest. Adding the length
                    // keeps the index non-negative: latest 2 and i 5 give (100 + 2 - 5) % 100 =
                    // 97.
                    int index = ((vrBuffer.Length + latestBufferEntry) - i) % vrBuffer.Length;

                    if(vrBuffer[index].time < time)
                    {
                        // If even the newest sample is older than the target, there is nothing
                        // later to blend toward, so it is returned unchanged.
                        if(i == 0)
                        {
                            return vrBuffer[index];
                        }
                        else
                        {
                            // index2 is the next newer entry, so index and index2 bracket the
                            // target time.
                            int index2 = (index + 1) % vrBuffer.Length;
                            return Deviceframe.Lerp(vrBuffer[index], vrBuffer[index2], time);
                        }

                    }
                }
            }
            return vrBuffer[latestBufferEntry];
        }

        protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame)
        {
            updateTrackerOffset = true;
        }

        void AlignToWorld(int currentframe, float time)
        {
            Quaternion tilt = Tilt();           

            Vector3 trackerpos = Vector3.zero;
            Quaternion trackerrot = Quaternion.identity;

            if(!FilteredActor.Actor.isLive)
            {
                SSRInfo.VRTransform vr = VRControllersAt(time - timeLag/1000f);

                if(!_isAttached || vr.trackers[Tracker].connectionId != FilteredActor.Actor.HubID)
                {
                    UpdateTracker();
                }

                trackerpos = tilt*vr.trackers[Tracker].position;
                trackerrot = tilt*vr.trackers[Tracker].rotation;
            }
            else
            {
                Deviceframe vr = GetDeviceframe(timeLag);
                trackerpos = tilt*vr.tracker.position;
                trackerrot = tilt*vr.tracker.rotation;
            }

            // Without a matched tracker, the hips stay untouched and world is not refined.
            if(!_isAttached)
            {
                return;
            }


            Quaternion extraWorld = Quaternion.identity;

            if (UseStudioWorld)
            {
                extraWorld = Quaternion.Inverse(world);
                trackerpos = extraWorld * trackerpos;
                trackerrot = extraWorld * trackerrot;
            }


            Vector3 leftshoulderSteamVR = new Vector3(-0.015f, -0.018f, -0.1f);
            Vector3 rightshoulderSteamVR = new Vector3(0.015f, -0.018f, -0.1f);
            // A point in the chest bone's local space, and the only one of the three used below.
            // The hips are moved so that this point lands on the tracker.
            Vector3 chestSteamVR = new Vector3(0, -0.3213937f, -0.08f);

            Transform head = FilteredActor.Actor.Bone(HumanBodyBones.Chest);

            Vector3 originalPosition = hips.position; // character hip position, prior to alignment
            Vector3 rotationCenter = head.TransformPoint(chestSteamVR); // calibrated joint position


            // In continuous mode the heading is refined on every frame; otherwise refinement
            // happens only during the first second.
            if (continuousWorld || Time < 1)
            {
                // while gathering data for calibration we use incorrect positional mapping
                Vector3 headforward = head.forward;
                Vector3 steamvrhmdup = trackerrot * -Vector3.up; // point facing down
                Vector3 steamvrhmdforward = trackerrot * -Vector3.forward; // point facing backwards

                if (Mathf.Abs(steamvrhmdup.y) < 0.7f && steamvrhmdforward.y > 0.7f)
                {
                    // sanity check, arbitrary significantly different from zero contraint on up vector to protect from dangerous nearing singularity and divde by zero
                    // also a control that the headset has beeen placed backwards
                    Quaternion worldR = Quaternion.FromToRotation(new Vector3(headforward.x, 0, headforward.z), new Vector3(steamvrhmdup.x, 0, steamvrhmdup.z));


                    // Continuous mode moves 1% toward the estimate per frame. Otherwise the weight
                    // is 1 - Time, floored at 0.01, so Time 0.25 gives 0.75 and early frames snap
                    // close to the estimate.
                    if (continuousWorld)
                    {
                        world = Quaternion.Lerp(world, worldR, 0.01f);
                    }
                    else
                    {
                        world = Quaternion.Lerp(world, worldR, Mathf.Max(1-Time, 0.01f));
                    }
                }
            }

          
            if (!UseStudioWorld)
            {
                // Rotating the hips and both captured points by the same world keeps their
                // relative offsets consistent.
                hips.rotation = world * hips.rotation;
                originalPosition = world * originalPosition;
                rotationCenter = world * rotationCenter;
            }


            // Shifts the hips by the gap between the tracker and the chest point. For example,
            // tracker (0,1.5,0), hips (0,1,0) and chest point (0,1.4,0.1) give hips at
            // (0,1.1,-0.1).
            Vector3 newhipsposition = trackerpos + originalPosition - rotationCenter;

            if(!VerticalMotion)
            {
                newhipsposition.y = originalPosition.y;
            }

            hips.position = newhipsposition;
            // Recomputed after the hips move so the debug rays start from the chest point's new
            // position.
            rotationCenter = head.TransformPoint(chestSteamVR);

            if (!Preprocessing)
            {
                Debug.DrawRay(rotationCenter, trackerrot * Vector3.forward, Color.blue);
                Debug.DrawRay(rotationCenter, trackerrot * Vector3.up, Color.green);

                Debug.DrawRay(rotationCenter, head.rotation * -Vector3.forward, Color.magenta);
                Debug.DrawRay(rotationCenter, head.rotation * Vector3.up, Color.cyan);
            }
        }

        void UpdatePropTransforms(float time)
        {
        }

        Transform LowestToe()
        {
            Transform lleg = FilteredActor.Actor.Bone(HumanBodyBones.LeftToes);
            Transform rleg = FilteredActor.Actor.Bone(HumanBodyBones.RightToes);
            // Returns whichever toe is lower, or the right toe on a tie.
            if (lleg.position.y < rleg.position.y)
                return lleg;

            return rleg;
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            AlignToWorld(currentFrame, time);

            UpdatePropTransforms(time);

            if(updateTrackerOffset)
            {
                updateTrackerOffset = false;
                // Taken after alignment, so it measures where the tracker placed the toes. A toe
                // at 0.04 stores -0.04, and FlootOffset then lowers the hips by 0.04.
                trackerCalibrationOffsets[Tracker] = -LowestToe().position.y;
            }

            if (FlootOffset)
            {
                hips.position += Vector3.up * trackerCalibrationOffsets[Tracker];
            }
        }

        protected override void Start()
        {
            world = Quaternion.identity;
            hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
        }

        protected override void OnRemove()
        {
            base.OnRemove();
        }


        protected override void Update()
        {
            // Draws 0.1-long axes for every tracker, using the same lag as recorded playback.
            SSRInfo.VRTransform vr = VRControllersAt(Time - timeLag / 1000f);

            Quaternion tilt = Tilt() * (UseStudioWorld ? Quaternion.Inverse(world) : Quaternion.identity);
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            int colorid = Shader.GetGlobalInt("_Color");
            for (int i = 0; i < vr.trackers.Length; i++)
            {
                block.SetColor(colorid, VRInput.GetColor(i));
                Debug.DrawRay(tilt * vr.trackers[i].position, tilt * vr.trackers[i].rotation * Vector3.forward * 0.1f, Color.blue);
                Debug.DrawRay(tilt * vr.trackers[i].position, tilt * vr.trackers[i].rotation * Vector3.up * 0.1f, Color.green);
                Debug.DrawRay(tilt * vr.trackers[i].position, tilt * vr.trackers[i].rotation * Vector3.right * 0.1f, Color.red);

                Matrix4x4 m = Matrix4x4.TRS(tilt * vr.trackers[i].position, tilt * vr.trackers[i].rotation, Vector3.one);
            }
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }
    }
}
