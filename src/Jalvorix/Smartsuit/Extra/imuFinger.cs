/*
 * Drives the avatar's hand and finger bones from IMU sensor orientations on each received frame.
 * Start caches the Animator's hand bone and three phalanx bones per digit for both hands, along
 * with each proximal bone's up direction in hand space. FrameReceived scans the sensor list for
 * one address block per hand. It takes the block's first address as the hand orientation and the
 * next five as fingers. Each finger's sensor rotation is then split into a curl angle plus a
 * damped residual that pose the three phalanges. A hand is posed only when its hand sensor is in
 * the frame.
 */
using UnityEngine;
using Jalvorix.Smartsuit;


namespace Jalvorix.Smartsuit.Extra
{
	/// <summary>
	/// Finger tracking for proximity IMUs
	/// </summary>
	public class imuFinger : SmartsuitLinked<Smartsuit>
	{
		/// <summary>
		/// Offset of the hand sensor inside a branch's 32-address block; its five finger sensors
		/// follow directly after it.
		/// </summary>
		public byte HandIndexOnBranch = 4;
		public float imuInfluence = 0.333f; // how strongly the IMU influences the pose
		private Animator animator;
		private IMUHand[] hands;
		private static Vector3 rotationAxis = Vector3.left; // Rotation axis of the finger, assumes the left hand, in T-pose
		public float handRotation = 0f; // Hack so that one can point for VIVE

		private static Quaternion IMU2Unity = Quaternion.Euler(90,180,0); // IMU rotation relative to Unity
		private static Vector3 imuTurn = new Vector3(0,0,90); // additional 90 degrees to put into underside recording position

		void Start()
		{
			animator = actor.GetComponent<Animator>();
			PopulateHands();
		}

		[ContextMenu("PopulateHands")]
		private void PopulateHands()
		{
			hands = new IMUHand[2];
			for (int hand = 0; hand < 2; hand++)
			{
				// LeftHand + 1 is RightHand, so index 0 is the left hand and 1 the right.
				hands[hand].hand = animator.GetBoneTransform(HumanBodyBones.LeftHand + hand);
				var digits = hands[hand].Digits = new IMUDigit[5];
				for (int digit = 0; digit < 5; digit++)
				{
					var phalanx = digits[digit].phalanx = new Transform[3];
					digits[digit].rotationAxis = rotationAxis;
					for (int i = 0; i < 3; i++)
					{
						// Finger bones run thumb to little, three per digit, left hand first, so
						// 15 per hand; hand 1, digit 2, i 0 gives offset 21, the right middle
						// proximal.
						var bone = HumanBodyBones.LeftThumbProximal + ((hand * 15) + (digit * 3) + i);
						phalanx[i] = animator.GetBoneTransform(bone);
					}
					// Keeps the proximal bone's -Z in hand space so UpdateDigit can rebuild it
					// from the hand's current rotation.
					digits[digit].localUp = hands[hand].hand.InverseTransformVector(digits[digit].phalanx[0].rotation * new Vector3(0, 0, -1));
					digits[digit].thumb = (digit == 0);
				}
			}
		}

		struct IMUHand
		{
			public Transform hand;
			public IMUDigit[] Digits;

			public void Update(Quaternion handquat, Quaternion[] fingers, float imuinfl)
			{
				hand.rotation = handquat;
				for (int i = 0; i < Mathf.Min(Digits.Length, fingers.Length); i++)
					UpdateDigit(hand, Digits[i], fingers[i], imuinfl);
			}
		}

		struct IMUDigit
		{
			public bool thumb;
			public Vector3 localUp;
			public Transform[] phalanx;
			public Vector3 rotationAxis;
		}

		/// <summary>
		/// IMUDigit arrives as a copy, but its phalanx array still refers to the cached bones, so
		/// the rotations set here land on the avatar.
		/// </summary>
		private static void UpdateDigit(Transform hand, IMUDigit digit, Quaternion quat, float moveInfluence = 1f)
		{
			bool thumb = digit.thumb;

			var dirProximal = (digit.phalanx[0].position - hand.position).normalized;
			var up = hand.rotation * digit.localUp;

			// proyect finger-curl axis onto finger-plane
			var normal = Vector3.Cross(dirProximal, up);
			var handRotate = Vector3.ProjectOnPlane(quat * new Vector3(0,-1,0), normal);
			var rotationAxis = digit.rotationAxis;

			// get curl angle
			var curl = Vector3.Angle(up, handRotate);
			// If handRotate points along the finger and up is perpendicular, the angle is 90 and
			// curl becomes 0; pointing back toward the hand gives 270 - 90 = 180.
			if (Vector3.Dot(dirProximal, handRotate) < 0)
				curl = 270 - curl;
			else
				curl = curl - 90;

			var rootRot = Quaternion.LookRotation(dirProximal, up) * IMU2Unity;
			var centerRot = rootRot * Quaternion.AngleAxis(curl, rotationAxis);
			// The part of the sensor rotation not explained by curl about the axis; imuInfluence
			// below 1 scales it toward identity.
			var rot = quat * Quaternion.Inverse(centerRot);
			if (moveInfluence < 1f)
				rot = Quaternion.Lerp(Quaternion.identity, rot, moveInfluence);
			rootRot = rot * rootRot;
			
			// The middle phalanx takes the full curl, while the proximal and distal take scaled
			// curl around the shared base.
			var influenceP = thumb ? 0.1f : 0.5f; // proximal-phalanx-influence
			var influenceD = thumb ? 2.0f : 1.33f; // distal-phalanx-influence
			digit.phalanx[0].rotation = rootRot * Quaternion.AngleAxis(curl * influenceP, rotationAxis);
			digit.phalanx[1].rotation = rot * centerRot;
			digit.phalanx[2].rotation = rootRot * Quaternion.AngleAxis(curl * influenceD, rotationAxis);
		}

		public override void FrameReceived(ref Frame hub)
		{
			base.FrameReceived(ref hub);

			// hands[0] reads branch 1 and hands[1] reads branch 3.
			UpdateHand(0, 1, HandIndexOnBranch); // upper
			UpdateHand(1, 3, HandIndexOnBranch); // lower
		}

		private void UpdateHand(int righthand, byte branch, byte position)
		{
			// With branch 1 and position 4, the hand is address 36 and the fingers are 37 to 41,
			// since lastFinger is exclusive.
			int firstFinger = (branch * 32) + position + 0;
			int lastFinger = firstFinger + 6;

			var mainQuat = Quaternion.identity;
			var fingers = new Quaternion[5];
			bool found = false;
			int count = 0;

			var fingerbase = Quaternion.Euler(imuTurn);
			if (righthand == 0)
				fingerbase = fingerbase * Quaternion.Euler(0,0,180); // turn imu fingers inwards

			for (int i = 0; i < currentState.sensors.Length; i++)
			{
				var addr = currentState.sensors[i].addr;
				if (addr == firstFinger)
				{
					mainQuat = currentState.sensors[i].UnityQuaternion * Quaternion.Euler(0, 0, handRotation);
					found = true;
					continue;
				}
				if (addr > firstFinger && addr < lastFinger)
				{
					// Address 37 gives 5 - 4 - 1 = 0, the thumb slot.
					var phalanx = addr % 32 - position - 1;
					if (phalanx >= 0 && phalanx < 5)
					{
						fingers[phalanx] = currentState.sensors[i].UnityQuaternion * fingerbase;
						count++;
						continue;
					}
				}
			}
			if (found)
			{
				hands[righthand].Update(mainQuat, fingers, imuInfluence);
			}
		}

	}
}
