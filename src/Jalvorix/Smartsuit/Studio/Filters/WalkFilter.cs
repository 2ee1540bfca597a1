/*
 * Moves the hips bone every frame so that feet keyed as locked stay planted, and lets the centre
 * of gravity coast and fall when no foot is locked. Two keyed curves drive it: curve 0 is the left
 * foot and curve 1 the right, and a weight above 0.5 counts as locked. The button functions write
 * keys at `n`, the last normalized time seen by `AfterFrame`. `ReadFirmwareLocks` starts a fast
 * raw playback that writes keys from sensor data until `OnFinishLoop` calls
 * `FinishReadingFirmware`. `Start` must run before `AfterFrame`, because `hips` and `monkey` are
 * set there.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using System.Linq;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[System.Serializable]
	public class WalkFilter : Filter
	{
		/// <summary>
		/// Rebuilt each frame from the curve weights and passed to `monkey` as the mask of locked
		/// feet.
		/// </summary>
		protected List<string> _locks = new List<string>();

		private Monkey monkey;

		private Transform hips;

		private Vector3 velocity;

		private Vector3 velocitysmooth;

		private static Vector3 gravity = new Vector3(0.0f, -1.0f, 0.0f);

		private Vector3 hipPosition;
		private Vector3 prevCog;
		private Vector3 cogPosition;

		/// <summary>
		/// Written by `AfterFrame`, so `SetKey` keys whichever frame was processed last.
		/// </summary>
		private float n = 0.0f;
		private bool readfirmware = false;
		private bool fwfoot = false;

		[FilterParam(Title = "Cool down")]
		public int _cooldown = 25;
		private int cooldown = 0;

		public override string GetCurveName (int i)
		{
			if (i == 0) {
				return "Left Foot";
			} else if (i == 1) {
				return "Right Foot";
			} else {
				return base.GetCurveName (i);
			}
		}

		public override Color GetCurveColor (int i)
		{

			if (i == 0) {
				return new Color (0.75f, 0.0f, 0.0f, 0.8f);
			} else if (i == 1) {
				return new Color (0.0f, 0.75f, 0.0f, 0.8f);
			} else {
				return Color.white;
			}

		}

		public override string GetDebugMessage ()
		{

			return "Left: " + base.Weight (this.NormalizedTime, 0) + "\nRight: " + base.Weight (this.NormalizedTime, 1); 
		}

		protected override void Start ()
		{
			base.Start ();
			if (!hips) {
				hips = FilteredActor.Actor.Bone (HumanBodyBones.Hips);
				Debug.Log ("hip set" + hips.name);
			}

			this.velocity = Vector3.zero;
			this.velocitysmooth = Vector3.zero;
			this.monkey = new Monkey (this.hips);
			// Points are stored here and again at the end of each `AfterFrame` pass, so every
			// `HipPositionWithMask` call follows a `StorePoints`.
			this.monkey.StorePoints ();

			this.hipPosition = this.hips.position;
			this.readfirmware = false;
		}

		public override int CurveCount {
			get {
				return 2;
			}
		}

		public override bool UseWholeKeys {
			get {
				return true;
			}
		}

		private void Reset ()
		{
			// Zeroing `hipPosition` places the hips at the origin on frame 0.
			hipPosition = Vector3.zero;
			this.velocity = Vector3.zero;
			this.velocitysmooth = Vector3.zero;
			cogPosition = FilteredActor.Actor.CenterOfGravity ();
			this.monkey.StorePoints ();
		}

		private void SetKey (int curve, int value, bool notifyChange = true)
		{
			// The setter takes the time, then the value, then the curve index, unlike the
			// two-argument getter.
			base.Weight (n, value, curve);
			if (notifyChange) {
				NotifyChange ();
			}
			Debug.Log ("Set key " + curve + " value: " + value);
		}

		[FilterFunc (Title = "Left Down")]
		public void LeftFootDown ()
		{
			this.SetKey (0, 1);
		}

		[FilterFunc (Title = "Right Down")]
		public void RightFootDown ()
		{
			this.SetKey (1, 1);
		}

		[FilterFunc (Title = "Left Up")]
		public void LeftFootUp ()
		{
			this.SetKey (0, 0);
		}

		[FilterFunc (Title = "Right Up")]
		public void RightFootUp ()
		{
			this.SetKey (1, 0);
		}

		[FilterFunc (Title = "Read Locks")]
		public void ReadFirmwareLocks ()
		{
			this.readfirmware = true;
			this.ClearKeys(1.0f, 0.0f, 0);
			this.ClearKeys(1.0f, 0.0f, 1);
			RawPlayback.GoToS (0.0f);
			RawPlayback.PlaybackSpeedS = 100.0f;
			RawPlayback.PlayS ();
			RawPlayback.LoopS = false;
			// `FinishReadingFirmware` unsubscribes itself, so it runs once per read.
			RawPlayback.OnFinishLoop += FinishReadingFirmware;
		}

		public void FinishReadingFirmware ()
		{
			readfirmware = false;
			RawPlayback.OnFinishLoop -= FinishReadingFirmware;
			NotifyChange ();
		}



		protected override void AfterFrame (float normalizedTime, int currentFrame, Frame frame)
		{
			base.AfterFrame (normalizedTime, currentFrame, frame);
			this.n = normalizedTime;
			if (this.readfirmware) {
				// Only the first sensor's byte is read: 7 gives true, 8 gives false, and any other
				// value leaves `foot` at false.
				byte lockstate = frame.sensors [0].behavior;
				bool foot = false;
				switch (lockstate) {
				case 7: foot = true; break;
				case 8: foot = false; break;
				}
				// Keys are written only on a change of state. With `_cooldown` at 25, the counter
				// is set to 25 and drops to 24 on the same frame, so the next switch can be keyed
				// 25 frames later.
				if (this.cooldown <= 0 && this.fwfoot != foot) {
					// One foot is always keyed down and the other up. Notification is deferred to
					// `FinishReadingFirmware`.
					if (foot == true) {
						this.SetKey (1, 1, false);
						this.SetKey (0, 0, false);
					} else {
						this.SetKey (1, 0, false);
						this.SetKey (0, 1, false);
					}
					this.cooldown = this._cooldown;
					this.fwfoot = foot;
				}

				if (this.cooldown > 0) {
					this.cooldown--;
				}
				// The hip solve is skipped while firmware locks are being read.
				return;
			}

			if (!base.Preprocessing) {


				if (this.monkey != null) {
					this._locks.Clear ();

					if(  currentFrame == 0 ){
						Reset();
						Debug.Log ("Walk filter reporting frame " + currentFrame);
					}

					// Keeps the accumulated hip position within 3 units of the origin.
					this.hipPosition = Vector3.ClampMagnitude(this.hipPosition, 3.0f);

					//offset cog and hip points, need to offset them back after resetting hips
					Vector3 cogOffset = FilteredActor.Actor.CenterOfGravity () - hips.position;

					this.hips.position = this.hipPosition;

					prevCog = cogPosition;

					if (base.Weight (normalizedTime, 0) > 0.5f) {
						this._locks.Add ("LeftFoot");
					}
					if (base.Weight (normalizedTime, 1) > 0.5f) {
						this._locks.Add ("RightFoot");
					}


					// Predicted position of the centre of gravity after one free-fall step. It is
					// compared against the solved height below.
					Vector3 vel = this.cogPosition + this.velocity + gravity * 0.0005f;
					if (this._locks.Count > 0) {
						Vector3 hippos = this.monkey.HipPositionWithMask (this._locks.ToArray (), false);

						// `velocity` is then smoothed toward the per-step movement of the centre
						// of gravity, using a fixed delta time of 0.01.
						this.hipPosition -= (hippos);

						//offset cog points to follow the hip
						this.cogPosition = this.hipPosition + cogOffset;

						//this will generate the momentum pushback on body locks, for more smooth movements
						this.velocity = Vector3.SmoothDamp (this.velocity, this.cogPosition - prevCog, ref this.velocitysmooth, 0.08f, 2000.0f, 0.01f);


						// Dividing by 0.01 turns the per-step velocity into a per-second ray for
						// drawing.
						if ((this.cogPosition.y - vel.y) < 0.0005f) {
							Debug.DrawRay (this.cogPosition, this.velocity / 0.01f, Color.red, 0.4f);
							Arrow.Draw (this.cogPosition, this.velocity / 0.01f, Color.red);
						}

					} else {

						this.cogPosition += this.velocity;

						// Each frame without a lock lowers the vertical velocity by 0.0005, so
						// after 10 frames it is -0.005.
						this.velocity += gravity * 0.0005f;
					}



					//reataching the cogpoints to the hip
					this.hips.position = cogPosition - cogOffset;


					Debug.DrawRay (this.cogPosition, this.velocity / 0.01f, Color.cyan);
					Debug.DrawLine (this.prevCog, this.cogPosition, Color.yellow, 1.0f);

					// Stores the points after the hips have moved, as the base for the next frame.
					this.monkey.StorePoints ();
				} else {
					Debug.Log ("useless filter");
				}


			}
		}
	}
}
