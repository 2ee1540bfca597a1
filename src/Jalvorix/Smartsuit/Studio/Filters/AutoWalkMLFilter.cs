/*
 * Drives an actor's hip position from foot contact: each frame it tracks how the hips move
 * relative to each foot, decides whether each foot is planted (locked), and blends the motions of
 * weighted feet into a center-of-gravity point that the hips are placed against. A preprocessing
 * pass (StartPreprocessing, then AfterFrame for every frame, then EndProprocessing) stores hip
 * positions in a per-frame cache, writes lock changes as keys on two curves when converting to
 * keys, and collects sensor-derived values that the timeline shows as columns. After
 * preprocessing, playback reads hips from that cache, optionally averaged over neighbouring
 * frames, instead of simulating again. Lock state comes from the key curves when keys are in use,
 * otherwise from the heuristic checks in CogMotion and AfterFrame. With raw sensor data enabled, a
 * SensorBodyModel is also updated per frame and snapshotted for replay and drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalvorix;
using Jalvorix.Smartsuit.Extensions;
using Jalvorix.Smartsuit.Studio.Research;
using UnityEngine;
using RawPlayback = Jalvorix.Smartsuit.Studio.RawPlayback;

namespace Jalvorix.Smartsuit.Studio.Filters {
	[Serializable]
	public class AutoWalkMLFilter : Filter {
		
		/// <summary>
		/// Filled only in AfterFrame while the key curves drive lock state, and cleared at the
		/// start of each preprocessing pass; BrainFeed indexes mlBuffer by frame number, so it
		/// expects one entry appended per frame from frame 0.
		/// </summary>
		readonly List<Frame> frameBuffer = new List<Frame>();
		readonly List<ML_Data> mlBuffer = new List<ML_Data>();
		/// <summary>
		/// One pair per frame, x for the left foot and y for the right, read by GetColumnHeight and
		/// GetColumnColor when useBrain is set; frames past the end of the list read as 0.
		/// </summary>
		readonly List<Vector2> mlPredictions = new List<Vector2>();

		public BodyModelParam bodymodelParameters;
		/// <summary>
		/// Half-width of the averaging window used by sample during cached playback; 0 or less
		/// plays the raw cached hip positions.
		/// </summary>
		[FilterParam(Title = "Smooth Frames")]
		public int smoothFrames = 4;
		
		private float mult = 1;
		/// <summary>
		/// Smoothed gyro-acceleration magnitude a sensor must exceed before a falling edge counts
		/// as an impact.
		/// </summary>
		private float athresh = 0.1f;
		/// <summary>
		/// The hold cooldowns drop by 0.01 per raw frame, so 0.1 allows the next hold toggle about
		/// ten frames after the previous one.
		/// </summary>
		private float impactcooldown = 0.1f;
		private float accelSmoothValue = 0.2f;
		private float LockThresh = 0.1f;
		private float JumpThresh = 0.7f;
		/// <summary>
		/// Hold states for sensors 3 and 8 flip on each detected impact; StartPreprocessing sets
		/// them all back to true.
		/// </summary>
		private bool leftholdstate = true;
		private bool rightholdstate = true;
		private bool leftpreviousstate = true;
		private bool rightpreviousstate = true;

		private bool VerboseDebug = false;
		private bool Trajectories = false;
		[StudioSerializable]
		public bool UseKeys = false;
		[FilterParam(Title = "Brain")]
		public bool useBrain = false;
		
		[FilterParam(Title = "Use Raw Data ", SupportsLive = true)]
		public bool useRawDataFromSensor = false;
		private SensorBodyModel bodymodel;
		private SensorBodyModel[] bodymodelframes;

		/// <summary>
		/// Per-sensor smoothing state kept across frames, indexed by sensor number; the raw-data
		/// loop touches at most the first 19 entries.
		/// </summary>
		private Vector3[] angulars = new Vector3[25];
		private Vector3[] gyroAccels = new Vector3[25];
		private Vector3[] linear = new Vector3[25];
		private Vector3[] speeds = new Vector3[25];
		private float[] accel_deltas = new float[25];

		/// <summary>
		/// Static so the nested CogMotion struct can read it; WalkReset copies VerboseDebug into
		/// it.
		/// </summary>
		private static bool verbose = false;

		/// <summary>
		/// Created in Start from the hips bone; while it is null, AfterFrame only logs and skips
		/// the simulation.
		/// </summary>
		private Monkey monkey;
		private Transform hips;
		/// <summary>
		/// Hip position captured at reset; every simulated frame puts the hips back here before
		/// measuring how they move relative to each foot.
		/// </summary>
		private Vector3 hipPosition;
		private Vector3 cogPosition;

		public override bool IsCurveBrainLabel(int column) {
			return true;
		}

		/// <summary>
		/// Column 0 reports the left-foot curve and column 1 the right-foot curve, each read at the
		/// current normalized time.
		/// </summary>
		public override BrainLabel CurveBrainLabelForCurrentFrame(int column) {
			switch (column) {
				case 0: return new BrainLabel() {
					name = "LeftFootLock",
					value = Weight(NormalizedTime,column)
				};
				case 1: return new BrainLabel() {
					name = "RightFootLock",
					value = Weight(NormalizedTime, column)
				};
				default: return new BrainLabel(){name="UnknownColumn"};
			}
		}

		/// <summary>
		/// Names six columns although CurveCount reports 2; indices 2 to 5 match the torso, jump
		/// and leg-weight columns served by GetColumnHeight.
		/// </summary>
		public override string GetCurveName(int i) {
			switch (i) {
				case 0: return "L";
				case 1: return "R";
				case 2: return "Torso";
				case 3: return "Jump";
				case 4: return "Left Leg";
				case 5: return "Right Leg";
				default: return "";
			}
		}

		public override Color GetCurveColor(int i) {
			switch (i) {
				case 0: return Colors.Filter.Walk_LeftFootTrack;
				case 1: return Colors.Filter.Walk_RightFootTrack;
				default: break;
			}
			return Color.white;
		}

		public override int CurveCount {
			get {
				return 2;
			}
		}

		public override bool UseWholeKeys => true;
		public override bool IsPreprocessable => true;

		/// <summary>
		/// Set by ConvertToKeys and cleared in EndProprocessing; while set, lock transitions found
		/// during preprocessing are written as curve keys.
		/// </summary>
		bool doConvertToKeys = false;
		/// <summary>
		/// One log string per frame, appended by Log and shown by GetDebugMessage.
		/// </summary>
		private string[] eventlogs;
		/// <summary>
		/// Becomes true when preprocessing ends; while true and not preprocessing, AfterFrame plays
		/// the hips from hipCache.
		/// </summary>
		private bool useCache;
		/// <summary>
		/// Frame spans with no foot weight, gathered during preprocessing and blended by
		/// SmoothCache at the end of the pass.
		/// </summary>
		private List<SmoothRegion> smoothRegions = new List<SmoothRegion>();

		public override string GetDebugMessage() {
			if (eventlogs != null && eventlogs.Length > CurrentFrame) {
				return eventlogs[CurrentFrame];
			}
			return "no records";
		}

		public override bool UseFilling() {
			return true;
		}

		/// <summary>
		/// Thins both curves, then notifies listeners and marks the brush dirty so the change is
		/// seen.
		/// </summary>
		public void ReduceKeys() {
			CleanKeys();
			NotifyChange();
			DirtyBrush();
		}

		public override bool ResetCurves() {
			ConvertToKeys();
			return false;
		}

		/// <summary>
		/// Order matters: UseKeys is turned off so AfterFrame decides locks by heuristics rather
		/// than the old keys, useCache is turned off so frames are simulated again, both curves are
		/// cleared, and only then is the preprocessing pass started.
		/// </summary>
		public void ConvertToKeys() {
			doConvertToKeys = true;
			UseKeys = false;
			useCache = false;
			MarkDirty(true);
			ClearKeys(1, 1, 0);
			ClearKeys(1, 1, 1);
			RunPreprocess();
		}
		#region Sound and Rendering
		/// <summary>
		/// Per-frame arrays sized to TotalFrames by StartPreprocessing and indexed by frame number.
		/// </summary>
		Vector3[] hipCache;
		float[] leftweight;
		float[] rightweight;
		float[] torso;
		float[] zjump;
		
		float[] leftpivot;
		float[] rightpivot;
		float[] lefthold;
		float[] righthold;

		float leftholdcooldown = 0f;
		float rightholdcooldown = 0f;

		/// <summary>
		/// The two previous frames; oldframe supplies last frame's gyro values for the angular-rate
		/// difference.
		/// </summary>
		Frame olderframe;

		private Frame oldframe;


		/// <summary>
		/// Empty messages are ignored; others are appended with a newline to the current frame's
		/// entry, so several events on one frame stack up.
		/// </summary>
		void Log(string message) {
			if (message == "") return;
			if (verbose) {
				Debug.Log(message);
			}
			if (eventlogs != null && CurrentFrame < eventlogs.Length) {
				eventlogs[CurrentFrame] += message + "\n";
			}
		}

		public override void StartPreprocessing() {
			
			// Reallocated only when the frame count changes; otherwise the old values stay and are
			// overwritten frame by frame during the pass.
			if (hipCache == null || hipCache.Length != TotalFrames) {
				hipCache = new Vector3[TotalFrames];
				eventlogs = new string[TotalFrames];
				leftweight = new float[hipCache.Length];
				rightweight = new float[hipCache.Length];
				torso = new float[hipCache.Length];
				zjump = new float[hipCache.Length];
				leftpivot = new float[hipCache.Length];
				rightpivot = new float[hipCache.Length];
				lefthold = new float[hipCache.Length];
				righthold = new float[hipCache.Length];
				bodymodelframes = new SensorBodyModel[hipCache.Length];
			}

			rightholdstate = true;
			leftholdstate = true;
			leftpreviousstate = true;
			rightpreviousstate = true;
			rightholdcooldown = impactcooldown;
			leftholdcooldown = impactcooldown;

			// Gives the previous-frame slots 19 default sensors so the first frame of the pass can
			// subtract gyro values; the per-sensor loop reads at most 19.
			oldframe.sensors = new MCU[19];
			olderframe.sensors = new MCU[19];
			
			
			base.StartPreprocessing();
			bodymodel.Init(FilteredActor, Vector3.up);

			// Negative so no smoothing region can form until a frame with foot weight is seen,
			// since regions need lastLockedFrame greater than 0.
			lastLockedFrame = -10;
			useCache = false;
			smoothRegions.Clear();
			
			

			mlBuffer.Clear();
			frameBuffer.Clear();
			mlPredictions.Clear();

			Debug.Log("Begin preprocess for autowalk");
		}


		/// <summary>
		/// Cleans and activates the keys only after a conversion pass, then enables cached playback
		/// and blends the gathered smoothing regions into the cache.
		/// </summary>
		public override void EndProprocessing() {
			if (doConvertToKeys) {
				CleanKeys();
				UseKeys = true;
				Debug.Log("Keys Created");
			}
			doConvertToKeys = false;
			useCache = true;
			SmoothCache();
			Debug.Log("End preprocess " + UseKeys);
		}

		public void CleanKeys() {
			// The threshold shrinks as Duration grows, for example Duration 10 gives 0.1 times
			// 0.08, which is 0.008.
			float value = (1.0f / Duration) * 0.08f;
			FilterTools.Clean(curves[0], value);
			FilterTools.Clean(curves[1], value);
		}

		/// <summary>
		/// For each region, the height step between outFrame and the frame after it is spread as a
		/// ramp across the region, so the end of the span meets the next frame. Example: inFrame
		/// 10, outFrame 14, step 0.04 adds 0 at frame 10, 0.02 at frame 12 and 0.04 at frame 14.
		/// </summary>
		public void SmoothCache() {
			
			foreach (SmoothRegion region in smoothRegions) {
				float it = hipCache[region.outFrame + 1].y - hipCache[region.outFrame].y;
				
				
				for (int a = region.inFrame; a < region.outFrame+1; a++) {
					hipCache[a].y += Mathf.InverseLerp(region.inFrame,region.outFrame,a)*it;
				}
			}
			
			smoothRegions.Clear();
		}

		/// <summary>
		/// Averages only the height over 2*feather frames, from index minus feather to index plus
		/// feather minus one, with indices clamped to the cache so the ends repeat edge frames; x
		/// and z come from the unsmoothed frame. Example: feather 4 at index 100 averages frames 96
		/// to 103.
		/// </summary>
		Vector3 sample(int index, int feather) {
			if (feather < 1) return hipCache[Mathf.Clamp(index, 0, hipCache.Length - 1)];
			Vector3 val = Vector3.zero;
			for (int i = 0; i < feather * 2; i++) {
				val += hipCache[Mathf.Clamp(index - feather + i, 0, hipCache.Length - 1)];
			}
			val /= ((float)feather) * 2.0f;
			int min = Mathf.Min(index, hipCache.Length - 1);
			if (min < 0) min = 0;
			// A NaN average falls back to the unsmoothed cached position.
			if (!float.IsNaN(val.y))
				return new Vector3(hipCache[min].x, val.y, hipCache[min].z);
			else {
				Debug.Log("Nan Issue in autowalk");
				return hipCache[min];
			}
		}

		/// <summary>
		/// Passes the value to Weight at the current normalized time on the given curve;
		/// notifications and logging happen only outside preprocessing.
		/// </summary>
		private void SetKey(int curve, int value, bool notifyChange = true) {
			Weight(NormalizedTime, value, curve);
			
			if (!Preprocessing) {
				if (notifyChange) NotifyChange();
				if (verbose)
					Debug.Log("Set key " + curve + " value: " + value);
			}
		}

		/// <summary>
		/// Curve 0 is the left foot and curve 1 the right; a key of 1 marks the foot planted and 0
		/// marks it free.
		/// </summary>
		public void LeftFootDown() {
			if (verbose)
				Debug.Log($"<color=cyan>LeftFootDown</color>");
			SetKey(0, 1, true);
			return;
		}

		public void RightFootDown() {
			if (verbose)
				Debug.Log($"<color=cyan>RightFootDown</color>");
			SetKey(1, 1, true);
			return;
		}

		public void LeftFootUp() {
			if (verbose)
				Debug.Log($"<color=cyan>LeftFootUp</color>");
			SetKey(0, 0, true);
			return;
		}

		public void RightFootUp() {
			if (verbose) {
				Debug.Log($"<color=cyan>RightFootUp</color>");
			}

			SetKey(1, 0, true);
			return;
		}
		#endregion
		#region Inits & Loop
		/// <summary>
		/// Sets up the body model, the monkey from the hips bone, the foot bones and the trajectory
		/// buffers before any frame is processed.
		/// </summary>
		protected override void Start() {
			base.Start();
			lastLockedFrame = -100;
			if (!hips) hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);

			bodymodel = new SensorBodyModel();
			bodymodel.Init(FilteredActor, Vector3.up);
			

			StraightFilter straight = GetFilterOfType<StraightFilter>();
			if(straight) bodymodel.Reset(straight.StartingPosition);
			
			bodymodel.Reset(hips.position);
	

			monkey = new Monkey(hips);
			monkey.StorePoints();
			hipPosition = hips.position;
			leftFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
			rightFootTransform = FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);
			// The trajectory buffers are sized to the raw recording's frame count, or 0 when no
			// raw recording is playing; AfterFrame writes one point per frame into them during
			// playback.
			int recordingSize = 0;
			if (FilteredActor.Actor.isPlayback && RawPlayback.currentRecording!=null) {
				recordingSize = RawPlayback.currentRecording.FramesCount;
			}
			leftfootmotion.name = "LeftFoot";
			rightfootmotion.name = "RightFoot";
			unlockedmotion.name = "BodyMotion";
			leftfootmotion.line = new LineBuffer(recordingSize, Color.red);
			rightfootmotion.line = new LineBuffer(recordingSize, Color.green);
			unlockedmotion.line = new LineBuffer(recordingSize, Color.yellow);

			// A recorded actor with no keys generates them at start-up by running a conversion
			// pass.
			if (!UseKeys && !FilteredActor.Actor.isLive) {
				ConvertToKeys();
			}
			
		}

		/// <summary>
		/// Flags the next AfterFrame to re-run WalkReset and reset the body model.
		/// </summary>
		public override void OnStartLoop() {
			
			base.OnStartLoop();
			doReset = true;
		}

		public override void OnLiveActorReset() {
			Debug.Log(FilteredActor.name+"Locomotion OnLiveActorReset"+CurrentFrame);
			doReset = true;
		}

		/// <summary>
		/// Restarts all three motions at the current center of gravity; CogMotion.Reset marks each
		/// motion locked.
		/// </summary>
		private void WalkReset() {
			hipPosition = hips.position;
			cogPosition = FilteredActor.Actor.CenterOfGravity();
			leftfootmotion.Reset(cogPosition);
			rightfootmotion.Reset(cogPosition);
			unlockedmotion.Reset(cogPosition);
			monkey.StorePoints();
			verbose = VerboseDebug;
			bodymodel.BodyPosition = hipPosition;
		}
		#endregion

		/// <summary>
		/// Scans backward for the last key before the given time. It returns 1 when there are fewer
		/// than two keys, when that key is among the last two, or when no later zero key exists; 0
		/// when that key is already 0; otherwise the normalized time until the next 0 key.
		/// </summary>
		float TimeToNextKeyChanged(int curve, float time) {
			List<BezierFrame> keys = curves[curve].keys;
			if (keys.Count < 2) return 1f;
			for (int i = keys.Count - 1; i >= 0; i--) {
				if (keys[i].time < time) {
					if (i >= keys.Count - 2) return 1f;
					if (keys[i].value == 0f) return 0f;
					for (int next = i + 1; next < keys.Count; next++) {
						if (keys[next].value == 0f) return keys[next].time - time;
					}
					return 1f;
				}
			}
			return 1f;
		}

		/// <summary>
		/// Builds a nested bracket string of the last size frames of mlBuffer; indices below 0
		/// clamp to frame 0, so at CurrentFrame 3 with size 10 the frames are 0 seven times, then
		/// 0, 1 and 2.
		/// </summary>
		string BrainFeed(int size = 10) {
			StringBuilder feed = new StringBuilder();
			feed.Append("[[");
			for (int i = CurrentFrame - size; i < CurrentFrame; i++) {
				feed.Append("[");
				MachineLearningExtension.AppendToBuffer(mlBuffer[Mathf.Max(i, 0)], feed);
				feed.Append("],");
			}
			// Drops the trailing comma after the last row before the closing brackets.
			feed.Length--;
			feed.Append("]]");
			return feed.ToString();
		}

		/// <summary>
		/// A span of frames from the last frame with foot weight to the frame before weight
		/// returned.
		/// </summary>
		struct SmoothRegion {
			public int inFrame;
			public int outFrame;
			public float drop;
		}

		/// <summary>
		/// Last preprocessing frame on which the feet had any combined weight.
		/// </summary>
		int lastLockedFrame;
		#region OnFrame
		/// <summary>
		/// Tracks one point over time with three smoothed velocities, a lock flag guarded by a
		/// short cooldown, and a weight that rises while locked; instances exist for each foot and
		/// for the merged body point.
		/// </summary>
		struct CogMotion {
			public string name;
			public float weight;
			public float fade;
			public Vector3 prevPoint;
			public Vector3 nextPoint;
			public Vector3 velocity;
			public Vector3 sharpVelocity;
			Vector3 sharpSmooth;
			public Vector3 softVelocity;
			Vector3 softSmooth;
			Vector3 smooth;
			public Vector3 acceleration;
			/// <summary>
			/// Effective blending weight, which the fade pulls down as a foot's next lift key gets
			/// close.
			/// </summary>
			public float W { get { return weight * fade; } }
			public int steps;
			public int cooldown;
			public int locked_cooldown;
			int direction_cooldown;
			public bool locked;
			public bool previouslockstate;
			public float dotToMotion;
			public Vector3 limpPos;
			public Vector3 limpsmooth;
			public float limpspeed;
			public float noise;

			/// <summary>
			/// Damps a lagging copy toward the given position and returns true when the gap between
			/// them is below both limpspeed and 0.05, meaning the position moved little.
			/// </summary>
			public bool LimpSlowed(Vector3 position) {
				limpPos = Vector3.SmoothDamp(limpPos, position, ref limpsmooth, 0.03f, 0.2f, 0.01f);
				float delta = Vector3.Distance(position, limpPos);
				return delta < limpspeed && delta < 0.05f;
			}

			public Vector3 Prediction() {
				return nextPoint + sharpVelocity+acceleration;
			}

			/// <summary>
			/// Ballistic step used when no foot carries weight: the point advances by sharpVelocity
			/// and gravity is removed from every vertical velocity, 1.5 times as much while falling
			/// (0.0005 becomes 0.00075).
			/// </summary>
			public void Step() {
				nextPoint.x += sharpVelocity.x;
				nextPoint.y += sharpVelocity.y;
				nextPoint.z += sharpVelocity.z;
				acceleration = new Vector3(0, -gravityconstant, 0);
				if (sharpVelocity.y < 0) {
					acceleration.y *= 1.5f;
				}
				velocity.y += acceleration.y;
				sharpVelocity.y += acceleration.y;
				softVelocity.y += acceleration.y;
				prevPoint = nextPoint - velocity;
				steps++;
				Age();
			}

			public LineBuffer line;
			public string msg;
			/// <summary>
			/// The frame delta is capped at length 0.125 before its angle to the previous change is
			/// measured, then its vertical part is clamped to the range -1 to 0.03. Three damping
			/// times (0.03, 0.08, 0.16) yield the sharp, normal and soft velocities, and noise
			/// follows the direction change as a fraction of 180 degrees. A fixed 0.01 time step is
			/// passed to SmoothDamp.
			/// </summary>
			public void UpdateVelocity(Vector3 newPoint, int framenumber = 0) {
				var oldvel = Change;
				prevPoint = nextPoint;
				nextPoint = newPoint;
				Vector3 deltaVel = Vector3.ClampMagnitude(nextPoint - prevPoint, 0.125f);
				float change = Vector3.Angle(oldvel, deltaVel)/180f;
				deltaVel.y = Mathf.Clamp(deltaVel.y, -1, 0.03f);
				float smoothTime = 0.5f;
				velocity = Vector3.SmoothDamp(velocity, deltaVel, ref smooth, 0.08f, smoothTime, 0.01f);
				sharpVelocity = Vector3.SmoothDamp(sharpVelocity, deltaVel, ref sharpSmooth, 0.03f, smoothTime, 0.01f);
				softVelocity = Vector3.SmoothDamp(softVelocity, deltaVel, ref softSmooth, 0.16f, smoothTime, 0.01f);
				noise = Mathf.Lerp(noise, change, 0.25f);
				acceleration = Vector3.Lerp(acceleration , Change - oldvel,0.5f);
				Age();
			}

			public void Reset(Vector3 r) {
				locked = true;
				velocity = Vector3.zero;
				smooth = Vector3.zero;
				sharpVelocity = Vector3.zero;
				sharpSmooth = Vector3.zero;
				softVelocity = Vector3.zero;
				softSmooth = Vector3.zero;
				prevPoint = r;
				nextPoint = r;
				Age();
			}

			public Vector3 Change { get { return nextPoint - prevPoint; } }

			/// <summary>
			/// A locked motion gains 0.075 weight per call up to 1, so it reaches full weight after
			/// 14 calls, while an unlocked motion drops to 0 at once; every step, velocity update
			/// and reset calls this.
			/// </summary>
			public void Age() {
				if (cooldown > 0) cooldown--;
				if (locked) {
					weight = Mathf.Clamp01(weight + (0.025f + 0.05f));
				}else {
					weight = Mathf.Clamp01(weight - 1);
				}
			}

			/// <summary>
			/// A change goes through only when the cooldown is 0, and then blocks further changes
			/// for the next two Age calls; a request for the current state still consumes the
			/// cooldown.
			/// </summary>
			public void TrySetLock(bool set) {
				if (cooldown == 0) {
					locked = set;
					cooldown = 2;
				} else if (locked!=set) {
					if (verbose)
						Debug.Log("<color=red>" + name + " did not change lock state </color>");
				}
			}

			public float CurrentDot {
				get { return Vector3.Dot(Change.normalized, velocity.normalized); }
			}

			/// <summary>
			/// Compares against the state recorded on the previous call and records the current
			/// one, so it must be called once per frame for each foot to catch every transition.
			/// </summary>
			public bool DidChangeState() {
				bool change = previouslockstate;
				previouslockstate = locked;

				return change != locked;
			}

			/// <summary>
			/// Applies the unlock rules in priority order: takeoff, change of direction (then held
			/// off for 12 frames), jump peak, speed peak and downward motion. dot measures how
			/// closely this motion's change points straight down.
			/// </summary>
			public void ValidateAgainst(ref CogMotion motion, int frame) {
				msg = "";
				fade = 1;
				dotToMotion = Vector3.Dot(Change, motion.sharpVelocity);
				string log = name;
				if (direction_cooldown > 0) direction_cooldown--;

				float dot = Vector3.Dot(Vector3.down, Change.normalized);
				// if the foot is actually taking off, always unlock
				if (Change.y<-0.001f && motion.velocity.y > 0.01f) {
					TrySetLock(false);
					log += " :: Upmotion ";
				}  else {
					bool changedDirection = false;
					if (direction_cooldown == 0) {
						float dotNoPhysics = Vector3.Dot(Change.normalized, softVelocity.normalized);
						// If the momentum does not support the current features
						if (dotNoPhysics < 0.2f && Mathf.Abs(dot)<0.7f) {
							log += " :: Change of direction ";
							direction_cooldown = 12;
							TrySetLock(false);
							changedDirection = true;
						}
					}

					if (!changedDirection) {
						// Jump peak: the change opposes the acceleration while the point still
						// rises fast enough and gravity-like acceleration is present.
						if (Vector3.Dot(Change, acceleration) < 0  && sharpVelocity.magnitude > 0.015f && sharpVelocity.y > 0 && acceleration.y < -0.001f) {
							log += " :: JumpPeak ";
							TrySetLock(false);
						} else if (Mathf.Abs(dot) < 0.7f && sharpVelocity.magnitude > 0.01f && acceleration.magnitude > 0.005f) {
							log +=" :: SpeedPeak ";
							TrySetLock(false);
						}else if (dot > 0.55f && acceleration.magnitude > 0.001f  && sharpVelocity.y>0) {
							TrySetLock(false);
							log +=" :: downmotion ";
						}
					}
				}

				// msg is filled only when a rule fired, so AfterFrame logs nothing on quiet
				// frames.
				if (log != name) {
					log += " :: on frame " + frame;
					if (verbose)
						Debug.Log(log);
					msg = log+"\n"+Change.ToString("0.000")+"\n";
				}
			}

			public string Values() {
				return "";
			}

			public void PostValidate(ref CogMotion motion, int frame) {
				
			}

			
		}

		private bool doReset;
		private CogMotion leftfootmotion;
		private CogMotion rightfootmotion;
		private CogMotion unlockedmotion;

		Transform leftFootTransform;
		Transform rightFootTransform;

		/// <summary>
		/// Gravity removed per Step; Step multiplies it by 1.5 while falling.
		/// </summary>
		internal const float gravityconstant = 0.0005f;
		

		Vector3 contactsrelative;
		Vector3 contactsrelativevelocity;
		
		Vector3 leftlock;
		Vector3 rightlock;
		float allleftlock;
		float allrightlock;
		
		private Vector3 prevleftpole;
		private Vector3 prevrightpole;


		/// <summary>
		/// Handles the autowalking hip position logic.
		/// This method is called once per frame.
		/// </summary>
		protected override void AfterFrame(float time, int currentFrame, Frame frame) {
			// Raw sensor features are collected only during preprocessing, and only when the frame
			// does not already come from the body model or fused data.
			if (!frame.isRunningBodyModel && !frame.isUsingFuseData) {
				if (Preprocessing && useRawDataFromSensor) {
					leftlock = frame.sensors[3].magnetometer;
					rightlock = frame.sensors[8].magnetometer;
					allleftlock = minvalue(frame.sensors[3].magnetometer);
					allrightlock = minvalue(frame.sensors[8].magnetometer);


					// Each foot's forward axis; the previous-pole copies move halfway toward it
					// every frame.
					Vector3 leftfootpole = leftFootTransform.rotation * Vector3.forward;
					Vector3 rightfootpole = rightFootTransform.rotation * Vector3.forward;
					// Leg-weight columns take the body model's contact probability for sensors 3
					// and 8.
					leftweight[currentFrame] = bodymodel.Sensors[3].probabilityFunction.probability;
					rightweight[currentFrame] = bodymodel.Sensors[8].probabilityFunction.probability;

					float leftlockradians = Vector3.Dot(Vector3.down, prevleftpole);
					float leftmotionradians = Vector3.Dot(Vector3.down, leftfootpole);

					float rightlockradians = Vector3.Dot(Vector3.down, prevrightpole);
					float rightmotionradians = Vector3.Dot(Vector3.down, rightfootpole);

					prevleftpole = Vector3.Lerp(prevleftpole, leftfootpole, 0.5f);
					prevrightpole = Vector3.Lerp(prevrightpole, rightfootpole, 0.5f);
					
					float zjumpval = 1;
					float torsoval = 1;
					float[] alllocks = new float[19];
					for (int i = 0; i < Mathf.Min(19,frame.Size); i++) {
						// Linear acceleration without the up vector, smoothed 5 percent per frame.
						Vector3 oldlinear = frame.sensors[i].UnityAcceleration - Vector3.up;
						oldlinear = Vector3.Lerp(linear[i], oldlinear, 0.05f);
						linear[i] = oldlinear;
						Vector3 vec = frame.sensors[i].magnetometer;
						float lock01 = vec.y * vec.x;
						float factor = 1;
						// The gyro difference is divided by 0.01, which treats consecutive frames
						// as 0.01 apart.
						Vector3 angular = (frame.sensors[i].gyro - oldframe.sensors[i].gyro) / 0.01f * factor;

						Vector3 oldAngular = angulars[i];
						// Angular rate is smoothed 2.5 percent per frame; gyroAccels holds the
						// smoothed change of that rate, and change tells whether its magnitude
						// grew or shrank this frame.
						angulars[i] = Vector3.Lerp(angulars[i], angular, 0.025f);
						Vector3 snap = Vector3.Lerp(gyroAccels[i], angulars[i] - oldAngular, accelSmoothValue);
						float change = snap.magnitude - gyroAccels[i].magnitude;
						gyroAccels[i] = snap;

						// pivot is a filter that we cannot use for detecting impact anymore because it stacks with other properties and values
						// instead, let's compute impacts from the angular momentum
						float pivot = (gyroAccels[i] * 0.4f).magnitude;
						// An impact is the first frame after a peak: the magnitude is above
						// athresh, shrinking now, and the smoothed delta was not yet negative.
						// Example: with athresh 0.1, magnitudes 0.12 then 0.11 after a rising
						// delta mark an impact on the second frame.
						bool thisimpact = gyroAccels[i].magnitude > athresh && change < 0 && accel_deltas[i]>=0f;

						accel_deltas[i] = Mathf.Lerp(accel_deltas[i], change, 0.5f);

						// The jump column multiplies the z values of sensors 0 to 10, 14 and 15;
						// the torso column multiplies those of sensors 0, 5, 9 and 10.
						if ((i >= 0 && i < 11) || i==14 || i==15) {
							zjumpval *= vec.z;
						}
						alllocks[i] = lock01;
						if (i == 0 || i == 5 || i == 9 || i==10) {
							torsoval *= vec.z;
						}
						
						if (i == 3) {
							// The hold state flips only once the cooldown has run below 0, which
							// then restarts at impactcooldown.
							if (leftholdcooldown < 0 & thisimpact) { 
								leftholdcooldown = impactcooldown;
								leftholdstate = !leftholdstate;
							}
							leftpivot[currentFrame] = pivot;
							lefthold[currentFrame] = leftholdstate?1:0;
							leftholdcooldown-=0.01f*factor;
							leftpreviousstate = thisimpact;
						}
						if (i == 8) {
							if (rightholdcooldown < 0 & thisimpact) { 
								rightholdcooldown = impactcooldown;
								rightholdstate = !rightholdstate;
							}
							rightpivot[currentFrame] = pivot;
							righthold[currentFrame] = rightholdstate ? 1 : 0;
							rightholdcooldown -= 0.01f * factor;
							rightpreviousstate = thisimpact;
						}
					}
					
					torso[currentFrame] = torsoval;
					zjump[currentFrame] = zjumpval;
					
				}
			}
			#region Offline
			// Cached playback: once preprocessing has filled hipCache, frames read positions
			// instead of simulating.
			if (!Preprocessing && useCache) {
				if (smoothFrames > 0) {
					hips.position = sample(currentFrame, smoothFrames);
				}else {
					hips.position = hipCache[currentFrame];
				}
			#endregion
			} else if (monkey == null) {
				Debug.Log("Filter not initialized");
			} else {
				// Frame 0 and any pending reset restart the walk state before motions are
				// measured.
				if (currentFrame == 0 || doReset) {
					WalkReset();
				}
				#region Smooth Motion
				
				// The center-of-gravity offset is measured before the hips are moved back, and
				// added back at the end so the hips keep that relation to the body point.
				Vector3 bodycontactsRelative = (FilteredActor.Actor.CenterOfGravity()- hips.position);
						
				hips.position = hipPosition;
				// reset hips position

				bool monkeyvelocity = false;

				// Each foot's motion follows the stored hip position corrected by the monkey's hip
				// estimate for points containing that side's name, plus the offset.
				leftfootmotion.UpdateVelocity(hipPosition - monkey.HipPositionWithMask(new string[] { "Left" }, monkeyvelocity) + bodycontactsRelative);

				// If we are still under Pre-processing brain does not matter. Let's not use it atm.
				// First we need to validade and lock feet, generate keys out of it and get into a runtime before we can use to recall

				rightfootmotion.UpdateVelocity(hipPosition - monkey.HipPositionWithMask(new string[] { "Right" }, monkeyvelocity) + bodycontactsRelative);

				// The merged motion counts as locked while either foot is, which drives its weight
				// in Age.
				unlockedmotion.locked = leftfootmotion.locked || rightfootmotion.locked;

				// When keys exist and no conversion is running, the curves decide locks instead of
				// the heuristics.
				if ((!Preprocessing || !doConvertToKeys) && UseKeys) {
					// NRT data
					frameBuffer.Add(frame);
					mlBuffer.Add(MachineLearningExtension.GetMLData(FilteredActor, true, false));

					if (useBrain) {
						BrainFeed();
						Debug.LogError("Broke brain code right here");
						string[] prediction = "pre,dict".Split(',');
						mlPredictions.Add(new Vector2(float.Parse(prediction[0].Trim()), float.Parse(prediction[1].Trim())));
						leftfootmotion.locked = (float.Parse(prediction[0].Trim()) > 0.5f);
						rightfootmotion.locked = (float.Parse(prediction[1].Trim()) > 0.5f);
					} else {
						// Without the brain, a foot counts as locked when its curve weight is
						// above 0.5.
						leftfootmotion.locked = Weight(NormalizedTime, 0) > 0.5f;
						rightfootmotion.locked = Weight(NormalizedTime, 1) > 0.5f;
					}
				} else {
					// Validation of feet should be heavier at this point...
					bool leftold = leftfootmotion.locked;
					bool rightold = rightfootmotion.locked;

					leftfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);
					rightfootmotion.ValidateAgainst(ref unlockedmotion, currentFrame);

					Log(leftfootmotion.msg);
					Log(rightfootmotion.msg);
					
					// In raw-sensor mode the heuristic result is undone here, because the hold
					// states decide locks further down.
					if (!frame.isRunningBodyModel && !frame.isUsingFuseData && useRawDataFromSensor) {
						leftfootmotion.locked = leftold;
						rightfootmotion.locked = rightold;
					}
				}
				
				// @FADING INTO LOOPS
				leftfootmotion.fade = Mathf.Clamp01(TimeToNextKeyChanged(0, NormalizedTime) * Duration * 10.0f);
				rightfootmotion.fade = Mathf.Clamp01(TimeToNextKeyChanged(1, NormalizedTime) * Duration * 10.0f);
				
				/// weight merge of foot motions inside a single central point
				float left = leftfootmotion.W;
				float right = rightfootmotion.W;
				// Weighted mean of the foot points. Example: left W 1 and right W 0.5 gives (left
				// point + right point * 0.5) / 1.5.
				float w = left + right;

				if (w > 0) {
					Vector3 vec = (leftfootmotion.nextPoint * left + rightfootmotion.nextPoint * right) / w;
					cogPosition = vec;
					unlockedmotion.UpdateVelocity(cogPosition);
				} else {
					// With no foot weight the body point flies ballistically while live or while
					// the recording slider is not held, otherwise it holds still.
					if (FilteredActor.Actor.isLive || RecordingSlider.I.IsDown==false) {
						unlockedmotion.Step();	
					}
					
					cogPosition = unlockedmotion.nextPoint;
				}

				
				hips.position = (cogPosition - bodycontactsRelative);
				
				// Always runs velocity calculation in the background for retargeting.
				monkey.StorePoints();
				#endregion
				#region Trajectory Drawing
				// Trajectory
				int s = currentFrame - 100;
				int f = currentFrame + 100;
				

				if (FilteredActor.Actor.isPlayback) {
					// Assumes the line buffers were sized to the recording in Start.
					leftfootmotion.line.points[currentFrame] = leftfootmotion.nextPoint;
					rightfootmotion.line.points[currentFrame] = rightfootmotion.nextPoint;
					unlockedmotion.line.points[currentFrame] = unlockedmotion.nextPoint;
					if (Trajectories) {
						leftfootmotion.line.Draw(s, f);
						rightfootmotion.line.Draw(s, f);
						unlockedmotion.line.Draw(s, f);
					}
				}
				#endregion
				#region Keys
				// @SAMPLE CURVE KEY CHECK
				if (doConvertToKeys || !UseKeys) {
					if (!frame.isRunningBodyModel && !frame.isUsingFuseData && useRawDataFromSensor) {
						leftfootmotion.locked = leftholdstate;
						rightfootmotion.locked = rightholdstate;
					} else {
						// Both feet free and the body falling: each foot whose tracked point lies
						// above the body point is locked as a landing.
						if (!leftfootmotion.locked && !rightfootmotion.locked && (unlockedmotion.velocity.y < 0)) {
							float leftspeed = leftfootmotion.velocity.magnitude;
							float rightspeed = rightfootmotion.velocity.magnitude;

							// @LANDING
							
								if (leftfootmotion.nextPoint.y > unlockedmotion.nextPoint.y) {
									Log("Left foot locked landing " + currentFrame);
									leftfootmotion.TrySetLock(true);
								}

								if (rightfootmotion.nextPoint.y > unlockedmotion.nextPoint.y) {
									Log("Right foot locked landing " + currentFrame);
									rightfootmotion.TrySetLock(true);
								}
							

						}

						// A foot below y 0 is locked.
						if (!leftfootmotion.locked) if (leftFootTransform.position.y < 0) {
								leftfootmotion.TrySetLock(true);
								Log("Left Foot penetrate floor");							
							}

						if (!rightfootmotion.locked) if (rightFootTransform.position.y < 0) {
								rightfootmotion.TrySetLock(true);
								Log("Right Foot penetrate floor");
							}
						// later valdiation of it animation gets too slow
						if (rightfootmotion.LimpSlowed(rightFootTransform.position)) {
							rightfootmotion.TrySetLock(true);
							Log("<color=blue>R slow</color>");
						}

						if (leftfootmotion.LimpSlowed(leftFootTransform.position)) {
							leftfootmotion.TrySetLock(true);
							Log("<color=blue>L slow</color>");
						}


						// Two locked feet more than 0.05 apart cannot both hold, so the foot whose
						// tracked point is lower is released.
						if (leftfootmotion.locked && rightfootmotion.locked) {

							if (Vector3.Distance(leftfootmotion.nextPoint, rightfootmotion.nextPoint) > 0.05f) {
								if (leftfootmotion.nextPoint.y < rightfootmotion.nextPoint.y) {
									leftfootmotion.locked = false;
									Log("Breaks left foot from double lock");
								} else {
									rightfootmotion.locked = false;
									Log("Breaks Right foot from double lock");
								}
							}
						}

					}
				}

				
				if (Preprocessing) {
					if (doConvertToKeys) {
						// Keys are written only on transitions, one per lock change.
						if (leftfootmotion.DidChangeState()) {
							if (leftfootmotion.locked) LeftFootDown(); else LeftFootUp();
						}

						if (rightfootmotion.DidChangeState()) {
							if (rightfootmotion.locked) RightFootDown(); else RightFootUp();
						}
					}


					#region Smoothing
					if (hipCache==null) Debug.Log("HipCache not set "+currentFrame);
					 hipCache[currentFrame] = hips.position;
					// When weight returns after a gap, the span from the last weighted frame to
					// the previous frame becomes a smoothing region. Example: lastLockedFrame 40
					// and current frame 47 gives frames 40 to 46.
					if (w > 0) if (lastLockedFrame > 0 && currentFrame > 0 && lastLockedFrame != currentFrame - 1 && lastLockedFrame < currentFrame) {
							SmoothRegion region = new SmoothRegion();
							region.inFrame = Mathf.Max(lastLockedFrame, 0);
							region.outFrame = Mathf.Min(currentFrame - 1, TotalFrames - 1);
							region.drop = hipCache[region.outFrame].y - hipCache[region.inFrame].y;
							smoothRegions.Add(region);
						}
					if (w > 0) lastLockedFrame = currentFrame;
					#endregion
				}
				#endregion 
			}
			
			// Shift the frame history after the walk step.
			olderframe = oldframe;
			oldframe = frame;


			if (!frame.isRunningBodyModel && !frame.isUsingFuseData) {
				if (useRawDataFromSensor) {
					// A pending reset places the body model 0.85 up.
					if (doReset) bodymodel.Reset(Vector3.up * 0.85f);
					if (Preprocessing || FilteredActor.Actor.isLive) {
						// World rotation comes from a StraightFilter if one is present, otherwise
						// identity.
						bodymodel.World = GetFilterOfType<StraightFilter>()?.GetWorld() ?? Quaternion.identity;

						bodymodel.Update(frame, bodymodelParameters);
						if (Preprocessing) {
							// A snapshot per frame for replay; the pivot and hold entries for this
							// frame are replaced with the body model's values.
							bodymodelframes[currentFrame] = bodymodel.Copy();
							leftpivot[currentFrame] = bodymodel.Sensors[3].GyroAccel.magnitude * 0.4f;
							lefthold[currentFrame] = bodymodel.Sensors[3].slowpoints / 10f;
							rightpivot[currentFrame] = bodymodel.Sensors[8].GyroAccel.magnitude * 0.4f;
							righthold[currentFrame] = bodymodel.Sensors[8].slowpoints / 10f;
						}
					} else if (!Preprocessing) {
						// Outside preprocessing and live mode, a copy of the stored snapshot is
						// applied.
						if (bodymodelframes != null && bodymodelframes.Length > currentFrame) {
							bodymodel = bodymodelframes[currentFrame].Copy();
							bodymodel.Apply();
						}
					}
				}
			}

			// Cleared only after both the walk reset and the body model reset have seen it this
			// frame.
			doReset = false;

			
		}
		#endregion


		/// <summary>
		/// Drops a point onto the floor at height 0.001.
		/// </summary>
		Vector3 Floored(Vector3 vec) {
			return new Vector3(vec.x, 0.001f, vec.z);
		}

		/// <summary>
		/// A point 0.075 below the foot along its own up axis, dropped to the floor.
		/// </summary>
		Vector3 FootPoint(Transform foot) {
			return Floored(foot.position + (foot.up) * -0.075f);
		}



		#region Helpers
		
		/// <summary>
		/// Branches are checked in order: brain predictions, raw-data mode (a flat 1 for the two
		/// foot columns), then the preprocessed arrays; 0 before any pass has run.
		/// </summary>
		public override float GetColumnHeight(uint index, float relativeColumn) {
			if (useBrain) {
				int cur = GetFrameByRelativeTime(relativeColumn);
				if (cur < 0 || cur >= mlPredictions.Count) return 0;
				if (index == 0) return mlPredictions[cur].x;
				else return mlPredictions[cur].y;
			}
			if (useRawDataFromSensor && index < 2) {
				return 1f;

			} else if (leftweight != null) {
				if (index == 2) return torso[GetFrameByRelativeTime(relativeColumn)];
				if (index == 3) return zjump[GetFrameByRelativeTime(relativeColumn)];
				// Foot columns show pivot plus 0.1, never below 0.1.
				if (index == 0) return Mathf.Max(leftpivot[GetFrameByRelativeTime(relativeColumn)] + 0.1f, 0.1f);
				if (index == 1) return Mathf.Max(rightpivot[GetFrameByRelativeTime(relativeColumn)] + 0.1f, 0.1f);
				if (index == 4) return Mathf.Abs(leftweight[GetFrameByRelativeTime(relativeColumn)] * 0.9f);
				return Mathf.Abs(rightweight[GetFrameByRelativeTime(relativeColumn)] * 0.9f);
			}
			return 0;
		}

		/// <summary>
		/// Brain mode shades locked frames lighter; raw-data mode with a cache colours frames where
		/// the body model's sensor was locked.
		/// </summary>
		public override Color32 GetColumnColor(uint index, float relativeColumn) {
			if (useBrain) {
				int cur = GetFrameByRelativeTime(relativeColumn);
				float val = cur < 0 || cur >= mlPredictions.Count ? 0 : index == 0 ? mlPredictions[cur].x :mlPredictions[cur].y;
				if (val > 0.5f) {
					// locked
					return (Color32)new Color(0.6f,0.6f,0.6f,0.7f);
				} else {
					// left
					return (Color32)new Color(0.3f, 0.3f, 0.3f, 0.5f);
				}
			}

			if (useRawDataFromSensor && useCache) {
				if (index == 0) {
					return (Color32)Color.Lerp(Color.clear, Colors.Alpha(Color.red, 0.5f),
						bodymodelframes[GetFrameByRelativeTime(relativeColumn)].Sensors[3].locked ? 1 : 0);
				}

				if (index == 1) {
					return (Color32)Color.Lerp(Color.clear, Colors.Alpha(Color.red, 0.5f),
						bodymodelframes[GetFrameByRelativeTime(relativeColumn)].Sensors[8].locked ? 1 : 0);
				}

			}

			if (lefthold != null) {
				if (righthold != null) {
					if (index == 0) {
						// A hold of 1 gives pure red and a hold of 0 gives white.
						float value = 1 - lefthold[GetFrameByRelativeTime(relativeColumn)];
						return (Color32)new Color(1, value, value, 0.5f);
					}

					if (index == 1) {
						float value = 1 - righthold[GetFrameByRelativeTime(relativeColumn)];
						return (Color32)new Color(1, value, value, 0.5f);
					}
				}
			}
			// Negative leg weights on columns 4 and 5 are shown in red.
			if (index == 4 || index == 5) {
				if (index == 4 && leftweight != null && leftweight[GetFrameByRelativeTime(relativeColumn)] < 0) return (Color32)new Color(1, 0, 0, 0.5f);
				if (index == 5 && rightweight != null && rightweight[GetFrameByRelativeTime(relativeColumn)] < 0) return (Color32)new Color(1, 0, 0, 0.5f);
			}
			return (Color32)new Color(1, 1, 1, 0);
		}
		#endregion

		public override bool HasGizmo {
			get {
				return true;
			}
		}

		/// <summary>
		/// Product of the three components.
		/// </summary>
		float minvalue(Vector3 v) {
			return (v.z * v.y * v.x);
		}


		/// <summary>
		/// Gizmo opacity follows the key weight clamped to the range 0.25 to 1, so a free foot
		/// stays faintly visible.
		/// </summary>
		public void DrawGizmo() {
			Quaternion rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);

			Vector3 scale = Vector3.one * 0.35f;

			Vector3 left = monkey.LowestContactCenterContaining("Left");
			Vector3 right = monkey.LowestContactCenterContaining("Right");
			Debug.DrawLine(left, Floored(left), GetCurveColor(0));
			Debug.DrawLine(right, Floored(right), GetCurveColor(1));
			GizmoDrawer.DrawGizmo("LeftFoot", Floored(left),rotation, scale, Colors.Alpha(GetCurveColor(0), Mathf.Clamp(Weight(NormalizedTime, 0),0.25f,1)));
			GizmoDrawer.DrawGizmo("RightFoot", Floored(right), rotation, scale, Colors.Alpha(GetCurveColor(1),Mathf.Clamp(Weight(NormalizedTime, 1), 0.25f, 1)));



		}

		

		/// <summary>
		/// Draws the live body model in the editor, or the stored snapshot for the current frame.
		/// </summary>
		protected override void OnGUI() {
			if(useRawDataFromSensor && Application.isEditor) 
				if (FilteredActor.Actor.isLive) {
					bodymodel.OnGUI();
				} else {
					bodymodelframes[CurrentFrame].OnGUI();
				}
		}
		/// <summary>
		/// Draws the autowalk debug lines
		/// </summary>

		protected override void UpdateAlways() {
			#region Body Model
			if (useRawDataFromSensor) {
				if (FilteredActor.Actor.isLive) {
					bodymodel.Draw();
				} else {
					bodymodelframes[CurrentFrame].Draw();

					// Draw COG over time
					int start = Mathf.Max(0, CurrentFrame - 200);
					// End is capped at TotalFrames minus 1 so the i plus 1 lookup stays inside the
					// snapshots.
					int end = Mathf.Min(TotalFrames - 1, CurrentFrame + 200);
					for (int i = start; i < end; i++) {
						Debug.DrawLine(bodymodelframes[i].CenterOfGravity, bodymodelframes[i + 1].CenterOfGravity, Colors.Alpha(Color.yellow, 0.5f));
					}
				}
			}
			#endregion
			if (!ShowGizmo) return;
			#region Smooth Points

			if (useCache) {
				if (ShowGizmo) {
					// 400 smoothed points centered on the current frame; sample clamps
					// out-of-range indices to the edge frames.
					Vector3[] points = new Vector3[400];
					for (int i = 0; i < points.Length; i++) {
						int index = CurrentFrame - (points.Length / 2) + i;
						Vector3 point = sample(index, smoothFrames);
						points[i] = point;
					}

					Color profileColor = FilteredActor.Actor.dimensions.ProfileColor;
					LineDrawer.DrawLine(points, profileColor, LineDrawer.LineType.SimpleLines);
				}
			}
			#endregion
			if (!Preprocessing && active && FilteredActor.Actor.actorVisible) {
				DrawGizmo();
			}
		}

		Vector3 leftlastline = Vector3.zero;
		private Vector3 rightlastline = Vector3.zero;
	}
}
