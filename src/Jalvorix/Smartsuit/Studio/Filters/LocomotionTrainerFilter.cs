/*
 * Derives foot contact from VR trackers and transfers it as key curves to Locomotion2Filter. Each
 * frame, leg IK is posed to foot tracker points sampled with a time lag. While preprocessing, the
 * world positions of the actor's contact points and normalized timestamps are stored per frame. A
 * contact counts as touching when its averaged per-frame movement is below minspeed, which drives
 * the column display, the debug lines and Transfer.
 */
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using SensorBodyModel = Jalvorix.Smartsuit.SensorBodyModel;

namespace Jalvorix.Smartsuit.Studio.Filters {
	public class LocomotionTrainerFilter : Filter {
		[FilterParam(Title = "Time offset")]
		public float timeLag = 50;

		[FilterParam(Title = "AnkleOffset")]
		public float angleoffset=8;
		
		
		[FilterParam(Title = "SpaceTilt")]
		public Vector3 SpaceTilt = Vector3.zero;

		[FilterParam(Title = "Chest")]
		public int ChestTracker;

		[FilterParam(Title = "Left Foot")]
		public int FootTrackerLeft;

		[FilterParam(Title = "Right Foot")]
		public int FootTrackerRight;
		
		
		/// <summary>
		/// 0.0025 world units per frame, compared against the averages from SampleContact.
		/// </summary>
		float minspeed = 0.02f/8;
		
		SensorBodyModel.ContactPoint[] contacts;
		
		Vector3[,] contactTrack;
		float[] timestamps;
		/// <summary>
		/// Builds a rotation from SpaceTilt.y. With y at 0, pitch is (0,0,1) and
		/// cross((0,0,1),(1,0,0)) is (0,1,0), which gives identity.
		/// </summary>
		public Quaternion Tilt() {
			var yaw = new Vector3(1, SpaceTilt.y, 0).normalized;
            
			var pitch = new Vector3(0, SpaceTilt.y, 1).normalized;


			var pitcht = Vector3.Cross(pitch,yaw);
			var tilt = Quaternion.LookRotation(pitch, pitcht);
            
			return tilt;
		}

		public override int CurveCount => 4;
		public override Color GetCurveColor(int i) {
			if (i < 2) return Colors.Filter.Walk_LeftFootTrack;
			return Colors.Filter.Walk_RightFootTrack;
		}

		protected override void Start() {
			contacts = FilteredActor.Actor.GetComponentInChildrenPerformance<ContactPointHelper>()?.CopyContactPoints();
			contactTrack = new Vector3[contacts.Length, TotalFrames];
			timestamps = new float[TotalFrames];
		}

		/// <summary>
		/// Trackers are read timeLag milliseconds earlier (50 gives 0.05 s). The chest point moves
		/// 1 cm along the tracker's local back, and the foot points move angleoffset cm (8 gives
		/// 0.08) along theirs. Both arrays use the order chest, left foot, right foot.
		/// </summary>
		void GetTrackers(float time, out Vector3[] positions, out Quaternion[] rotations) {
			var tilt = Tilt();
			var trackers =VRControllersAt(time - timeLag / 1000f);
			var fo = Vector3.forward*angleoffset/-100f;
			var ch = Vector3.forward/-100f;//local back
			rotations = new[] {
				tilt*trackers.trackers[ChestTracker].rotation,
				tilt*trackers.trackers[FootTrackerLeft].rotation,
				tilt*trackers.trackers[FootTrackerRight].rotation,
			};
			
            positions = new[] {
	            tilt*trackers.trackers[ChestTracker].position + rotations[0] * ch,
	            tilt*trackers.trackers[FootTrackerLeft].position +rotations[1]*fo,
	            tilt*trackers.trackers[FootTrackerRight  ].position + rotations[2]*fo,
            }; 
		}

		public override bool IsPreprocessable => true;

		/// <summary>
		/// Lowers the first spine joint by 5 cm before posing both legs.
		/// </summary>
		protected override void AfterFrame(float time, int currentFrame, Frame frame) {
			var kin = FilteredActor.Kinematic;
			GetTrackers(time,out var pos,out var rot);
			//Adjust
			kin.Spine[0].position -= Vector3.up*0.05f;
			
			
			IKTools.Pose(kin.LeftLeg, pos[1]);
			
			 IKTools.Pose(kin.RightLeg, pos[2]);
            if (Preprocessing) {
	            

	            for (int i = 0; i < contacts.Length; i++) {
		            contactTrack[i, CurrentFrame] = contacts[i].WorldPoint();
		            timestamps[currentFrame] = NormalizedTime;
	            }
            }
        }


        public override Color32 GetColumnColor(uint index, float relativeColumn) {
	        return SampleContact(index, GetFrameByRelativeTime(relativeColumn),5)<minspeed?Color.white:Color.red;
        }

        /// <summary>
        /// Mean distance between consecutive frames over feather steps starting feather/2 before f:
        /// for f 10 and feather 5, the pairs run from (8,9) to (12,13). Clamping at the track ends
        /// repeats frames, which adds zero distance.
        /// </summary>
        private float SampleContact(uint index, int f, int feather=5) {
	        float s = 0;
	        for (int i = 0; i < feather; i++) {
		        var p0 = contactTrack[index, Mathf.Clamp(f - feather/2 + i, 0, TotalFrames - 1)];
		        var p1 = contactTrack[index, Mathf.Clamp(f - feather / 2 + i+1, 0, TotalFrames - 1)];
		        s += Vector3.Distance(p0,p1);
	        }

	        return s / feather;
        }
        
        /// <summary>
        /// Scaled by 200, so the 0.0025 threshold maps to a height of 0.5.
        /// </summary>
        public override float GetColumnHeight(uint index, float relativeColumn) {
	        return SampleContact(index, GetFrameByRelativeTime(relativeColumn),5) * 200;
        }

        /// <summary>
        /// Falls back to curve 0 when no curve name matches.
        /// </summary>
        private int GetCurveIndexByName(Filter filter, string name) {
	        for (int i = 0; i < filter.curves.Count; i++) {
		        if (filter.GetCurveName(i) == name) {
			        return i;
		        }
	        }
	        return 0;
        }

        /// <summary>
        /// Rebuilds the curves of the first four contacts: each frame becomes a key of 1 in contact
        /// or 0 otherwise, at its recorded timestamp. Repeated keys are then removed, and the curve
        /// is cleaned with tolerance 0.08/Duration. The tracks and timestamps come from a
        /// preprocessing pass.
        /// </summary>
        [FilterFunc(Title = "Transfer")]
        public void KeyFrameLocomotion() {
	        var f = GetFilterOfType<Locomotion2Filter>();
	        if (!f) return;
	        float intrp = 1f / Duration * 0.08f;
	        for (int i = 0; i < 4; i++) {
		        
		        var idx = GetCurveIndexByName(f, contacts[i].Label);
		        f.curves[idx].Clear();
		        for (int j = 0; j < TotalFrames; j++) {
			        bool contact = SampleContact((uint)i, j, 5) < minspeed;
			        
			        f.curves[idx].Add(new Keyframe(timestamps[j],contact?1f:0f));
		        }

		        FilterTools.RemoveRepeatedKeys(f.curves[idx]);

		        FilterTools.Clean(f.curves[idx],intrp);
            }
            f.MarkDirty();
            Debug.Log("Training curves transfered to Locomotion");
	        
        }

        /// <summary>
        /// Draws the tracker directions and a 100-frame window of each contact track, red where the
        /// contact is touching.
        /// </summary>
        protected override void Update() {
	        GetTrackers(FilteredActor.Timestamp,out var p,out var r );
	        for (int i = 0; i < p.Length; i++) {
		        Debug.DrawRay(p[i],r[i]*Vector3.forward, Color.red);
	        }
	        for (int i = 0; i < contacts.Length; i++) {
		        for (int j = 0; j < 100; j++) {
			        int f = Mathf.Clamp(CurrentFrame - 50 + j, 0, TotalFrames - 1);
			        int f1 = Mathf.Clamp(CurrentFrame - 50 + j + 1, 0, TotalFrames - 1);
			        var contact = SampleContact((uint)i, f, 5) < minspeed;
			        Debug.DrawLine(contactTrack[i,f],contactTrack[i,f1],contact?Color.red: GetCurveColor(i));
		        }
	        }
        }
    }
}
