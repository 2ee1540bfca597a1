/*
 * Drives the finger bones of both hands from finger-mounted IMU sensors. Start caches five digits
 * per hand, each with three phalanx transforms, a rest rotation, a hand-space up direction and a
 * rotation limit. On each frame, UpdateHand scans the frame's sensors by address for one hand's
 * readings, and IMUHand.Update passes them to UpdateDigit. UpdateDigit splits each limited sensor
 * rotation into a bend within the finger's bend plane plus a residual, then spreads the bend over
 * the three phalanges. OnRemove restores the rest pose and needs Start to have filled hands.
 */
using System;
using Jalvorix;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[Serializable]
	public class FingerFilter : Filter
	{
		/// <summary>
		/// Fixed rotation appended to the look rotation that UpdateDigit builds from a digit's base
		/// and up directions.
		/// </summary>
		private static Quaternion IMU2Unity;

		private static Vector3 imuTurn;

		/// <summary>
		/// Offset of the hand sensor within a branch's block of 32 addresses; the finger sensors
		/// follow at the next five addresses.
		/// </summary>
		private static byte HandIndexOnBranch;

		/// <summary>
		/// Share of a digit's residual, non-bend sensor rotation that is applied to the bones.
		/// </summary>
		private static float imuInfluence;

		private Locomotion2Filter _loco;

		private Animator animator;

		private static float handRotation;

		private FingerFilter.IMUHand[] hands;

		private Locomotion2Filter Loco
		{
			get
			{
				// Casting to object makes this a plain reference check, so the filter lookup runs
				// only while no reference has been stored.
				if ((object)this._loco == null)
				{
					this._loco = base.GetFilterOfType<Locomotion2Filter>();
				}
				return this._loco;
			}
		}

		static FingerFilter()
		{
			FingerFilter.IMU2Unity = Quaternion.Euler(90f, 180f, 0f);
			FingerFilter.imuTurn = new Vector3(0f, 0f, 90f);
			FingerFilter.HandIndexOnBranch = 4;
			FingerFilter.imuInfluence = 0.333f;
		}

		public FingerFilter()
		{
		}

		protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
		{
			if (Loco)
			{
				Loco.GetWorld();
			}
			// hands[0] was bound to the left hand bone in Start and reads branch 1; hands[1] is
			// the right hand and reads branch 3.
			this.UpdateHand(ref frame, 0, 1, FingerFilter.HandIndexOnBranch);
			this.UpdateHand(ref frame, 1, 3, FingerFilter.HandIndexOnBranch);
		}

		protected override void OnRemove()
		{
			for (int i = 0; i < this.hands.Length; i++)
			{
				this.hands[i].Reset();
			}
		}

		protected override void Start()
		{
			base.Start();
			this.animator = FilteredActor.GetComponentPerformance<Animator>();
			this.hands = new FingerFilter.IMUHand[2];
			for (int i = 0; i < 2; i++)
			{
				// In Unity's HumanBodyBones, LeftHand + 1 is RightHand, so i selects the side.
				this.hands[i].hand = this.animator.GetBoneTransform(HumanBodyBones.LeftHand + i);
				this.hands[i].Digits = new FingerFilter.IMUDigit[5];
				for (int j = 0; j < 5; j++)
				{
					bool isThumb = j == 0;
					this.hands[i].Digits[j].thumb = isThumb;
					if (!isThumb)
					{
						FingerFilter.IMUDigit digit = this.hands[i].Digits[j];
						// Fingers get a wide flex range on one side with little sideways swing.
						// The thumb below gets a narrower flex range and a wider sideways swing.
						digit.constrain = new ConstrainRotation(false)
						{
							minXSwing = -165f,
							maxXSwing = 15f,
							maxYSwing = 15f,
							minYSwing = -15f,
							rollBehaviour = ConstrainRotation.RollBehaviour.Saddel
						};
						this.hands[i].Digits[j] = digit;
					}
					else
					{
						FingerFilter.IMUDigit digit = this.hands[i].Digits[j];
						digit.constrain = new ConstrainRotation(false)
						{
							minXSwing = -60f,
							maxXSwing = 30f,
							maxYSwing = 30f,
							minYSwing = -30f,
							rollBehaviour = ConstrainRotation.RollBehaviour.Turret
						};
						this.hands[i].Digits[j] = digit;
					}
					this.hands[i].Digits[j].phalanx = new Transform[3];
					this.hands[i].Digits[j].rotationAxis = Vector3.left;
					for (int k = 0; k < 3; k++)
					{
						// Unity lists each hand's 15 finger bones thumb first, three per digit,
						// with the right hand's block after the left's. So i*15 picks the side and
						// j*3+k picks the bone.
						HumanBodyBones humanBodyBone = HumanBodyBones.LeftThumbProximal + i * 15 + j * 3 + k;
						this.hands[i].Digits[j].phalanx[k] = this.animator.GetBoneTransform(humanBodyBone);
					}
					// The proximal bone's -Z axis in hand space. UpdateDigit uses it as the
					// digit's up direction, which follows the hand.
					this.hands[i].Digits[j].localUp = this.hands[i].hand.InverseTransformVector(this.hands[i].Digits[j].phalanx[0].rotation * new Vector3(0f, 0f, -1f));
					// Rest pose used by the reset, as the limit's reference, and for removing the
					// thumb's roll.
					this.hands[i].Digits[j].localRotationInit = this.hands[i].Digits[j].phalanx[0].localRotation;
				}
			}
		}

		/// <summary>
		/// Returns reference turned by the shortest rotation that carries reference*axis onto
		/// quat*axis. This keeps quat's swing and drops any twist about the axis.
		/// </summary>
		private static Quaternion NoRollRotationFrom(Quaternion quat, Quaternion reference, Vector3 axis)
		{
			Vector3 referenceAxis = reference * axis;
			Vector3 targetAxis = quat * axis;
			Vector3 turnAxis = Vector3.Cross(referenceAxis, targetAxis);
			return Quaternion.AngleAxis(Vector3.Angle(referenceAxis, targetAxis), turnAxis) * reference;
		}

		private static void ResetDigit(ref FingerFilter.IMUDigit digit)
		{
			digit.phalanx[0].localRotation = digit.localRotationInit;
			for (int i = 1; i < digit.phalanx.Length; i++)
			{
				digit.phalanx[i].localRotation = Quaternion.identity;
			}
		}

		private static void UpdateDigit(Transform hand, ref FingerFilter.IMUDigit digit, Quaternion quat, float moveInfluence = 1f)
		{
			// Limits the sensor rotation relative to the rest pose. Both rotations are taken
			// through a -90° X turn into the limit's frame, and the result is turned back by +90°.
			quat = (digit.constrain.ApplyLimitRotation(quat * Quaternion.Euler(-90f, 0f, 0f), hand.rotation * digit.localRotationInit * Quaternion.Euler(-90f, 0f, 0f), 0.5f, false) * Quaternion.Euler(90f, 0f, 0f));
			// Fingers take their base direction from the hand to the proximal joint; the thumb
			// uses the -Y axis of its rest pose instead.
			Vector3 baseDirection = (digit.phalanx[0].position - hand.position).normalized;
			if (digit.thumb)
			{
				baseDirection = hand.rotation * digit.localRotationInit * new Vector3(0f, -1f, 0f);
			}
			Vector3 up = hand.rotation * digit.localUp;
			Vector3 sideAxis = Vector3.Cross(baseDirection, up);
			// The sensor's -Y direction projected onto the plane of base and up, so only flexion
			// is measured.
			Vector3 fingerDirection = Vector3.ProjectOnPlane(quat * new Vector3(0f, -1f, 0f), sideAxis);
			Vector3 bendAxis = digit.rotationAxis;
			float bend = 0f;
			if (digit.thumb)
			{
				// The thumb's bend is its angle from the base direction, made negative when it
				// tips toward up.
				bend = Vector3.Angle(baseDirection, fingerDirection);
				if (Vector3.Dot(up, fingerDirection) > 0f)
				{
					bend = -bend;
				}
			}
			else
			{
				// A straight finger sits at 90° to up, giving a bend of 0, and one pointing
				// straight down gives 90. Beyond that the finger points backward and 270 - angle
				// keeps growing, so 150° to up gives 120.
				bend = Vector3.Angle(up, fingerDirection);
				if (Vector3.Dot(baseDirection, fingerDirection) >= 0f)
				{
					bend = bend - 90f;
				}
				else
				{
					bend = 270f - bend;
				}
			}
			Quaternion baseRotation = Quaternion.LookRotation(baseDirection, up) * FingerFilter.IMU2Unity;
			Quaternion bentRotation = baseRotation * Quaternion.AngleAxis(bend, bendAxis);
			// What the sensor holds beyond the pure bend, such as splay or twist. It is scaled by
			// moveInfluence before being reapplied.
			Quaternion residualRotation = quat * Quaternion.Inverse(bentRotation);
			if (moveInfluence < 1f)
			{
				residualRotation = Quaternion.Lerp(Quaternion.identity, residualRotation, moveInfluence);
			}
			baseRotation = residualRotation * baseRotation;
			// The bend is spread across the joints: the base joint gets half (a quarter for the
			// thumb), the middle joint the full bend, and the tip 1.33 times (1.5 for the thumb).
			float baseBendShare = (digit.thumb ? 0.25f : 0.5f);
			float tipBendShare = (digit.thumb ? 1.5f : 1.33f);
			digit.phalanx[0].rotation = baseRotation * Quaternion.AngleAxis(bend * baseBendShare, bendAxis);
			if (digit.thumb)
			{
				// The thumb base loses its roll about Y and may turn at most 45° from rest.
				Quaternion noRollRotation = FingerFilter.NoRollRotationFrom(digit.phalanx[0].localRotation, digit.localRotationInit, Vector3.up);
				digit.phalanx[0].localRotation = Quaternion.RotateTowards(digit.localRotationInit, noRollRotation, 45f);
			}
			digit.phalanx[1].rotation = residualRotation * bentRotation;
			digit.phalanx[2].rotation = baseRotation * Quaternion.AngleAxis(bend * tipBendShare, bendAxis);
			if (digit.thumb)
			{
				// The thumb tip is set in local space, with its bend clamped to -10..90 degrees.
				digit.phalanx[2].localRotation = Quaternion.AngleAxis(Mathf.Clamp(bend * tipBendShare, -10f, 90f), bendAxis);
			}
		}

		private void UpdateHand(ref Jalvorix.Smartsuit.Frame frame, int righthand, byte branch, byte position)
		{
			// Example: branch 1 and position 4 give hand address 36 and finger addresses 37 to 41.
			// For 37, 37 % 32 - 4 - 1 = 0, which is the thumb.
			int handAddress = branch * 32 + position;
			int endAddress = handAddress + 6;
			Quaternion handQuaternion = Quaternion.identity;
			Quaternion[] fingerRotations = new Quaternion[5];
			bool handFound = false;
			int fingerCount = 0;
			Quaternion fingerTurn = Quaternion.Euler(FingerFilter.imuTurn);
			if (righthand == 0)
			{
				// Index 0 gets an extra 180° roll about Z on its finger readings.
				fingerTurn = fingerTurn * Quaternion.Euler(0f, 0f, 180f);
			}
			for (int i = 0; i < frame.sensors.Length; i++)
			{
				byte address = (frame.sensors)[i].addr;
				if (address == handAddress)
				{
					handQuaternion = (frame.sensors)[i].UnityQuaternion * Quaternion.Euler(0f, 0f, FingerFilter.handRotation);
					handFound = true;
				}
				else if (address > handAddress && address < endAddress)
				{
					int digitIndex = address % 32 - position - 1;
					if (digitIndex >= 0 && digitIndex < 5)
					{
						fingerRotations[digitIndex] = (frame.sensors)[i].UnityQuaternion * fingerTurn;
						fingerCount++;
					}
				}
			}
			// No update happens unless the hand sensor and at least one finger sensor were found.
			// Finger slots with no reading keep default(Quaternion), whose components are all
			// zero.
			if (handFound && fingerCount > 0)
			{
				this.hands[righthand].Update(handQuaternion, fingerRotations, FingerFilter.imuInfluence);
			}
		}

		private struct IMUDigit
		{
			public bool thumb;

			public Vector3 localUp;

			public Transform[] phalanx;

			public Vector3 rotationAxis;

			public Quaternion localRotationInit;

			public ConstrainRotation constrain;

			public void ResetDigit()
			{
				this.phalanx[0].localRotation = this.localRotationInit;
				for (int i = 1; i < this.phalanx.Length; i++)
				{
					this.phalanx[i].localRotation = Quaternion.identity;
				}
			}
		}

		private struct IMUHand
		{
			public Transform hand;

			public FingerFilter.IMUDigit[] Digits;

			/// <summary>
			/// Draws debug rays at each proximal joint: blue and green for the limit's world free
			/// rotation, cyan and yellow for its reference rotation.
			/// </summary>
			public void Draw()
			{
				for (int i = 0; i < this.Digits.Length; i++)
				{
					Vector3 position = this.Digits[i].phalanx[0].position;
					Quaternion quaternion = this.Digits[i].constrain.world * this.Digits[i].constrain.freeRotation;
					Quaternion referenceRotation = this.Digits[i].constrain.referenceRotation;
					Debug.DrawRay(position, quaternion * Vector3.forward * 0.05f, Color.blue);
					Debug.DrawRay(position, quaternion * Vector3.up * 0.05f, Color.green);
					Debug.DrawRay(position, referenceRotation * Vector3.forward * 0.07f, Color.cyan);
					Debug.DrawRay(position, referenceRotation * Vector3.up * 0.07f, Color.yellow);
				}
			}

			public void Reset()
			{
				for (int i = 0; i < this.Digits.Length; i++)
				{
					this.Digits[i].ResetDigit();
				}
			}

			public void Update(Quaternion handquat, Quaternion[] fingers, float imuinfl)
			{
				// Digits and readings are paired by index, thumb first.
				for (int i = 0; i < Mathf.Min(this.Digits.Length, fingers.Length); i++)
				{
					FingerFilter.UpdateDigit(this.hand, ref this.Digits[i], fingers[i], imuinfl);
				}
			}
		}
	}
}
