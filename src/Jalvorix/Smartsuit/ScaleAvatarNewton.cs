/*
 * Rescales a humanoid rig's bones so each segment matches a set of body dimensions, and reads the
 * rig's own proportions back out as such dimensions. ScaleStart fills model defaults from optional
 * landmark transforms, allocates the bone table, and runs InitializeBones at once or when the
 * studio actor starts. GetLengths records, for each bone, a local endpoint and its world length
 * and then builds the finger data. BodyToLength and LengthToBody convert between those lengths and
 * a Body record. SetLengths turns the stored lengths into local scales, places the hips and
 * resizes the fingers, using the offset fields and Hands filled in GetLengths.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
	public class ScaleAvatarNewton : ScaleAvatar
	{

		/// <summary>
		/// Neck, suprasternale and left shoulder positions in the spine bone's local space,
		/// captured in GetLengths.
		/// </summary>
		protected Vector3 SpineNeckOffset;
		protected Vector3 SuprasternaleOffset;
		protected Vector3 SpineShoulderOffset;

		/// <summary>
		/// HipSpineOffset is the hips' child joint relative to the midpoint between the upper legs,
		/// in hips space; LengthToBody uses its y for the hip dimension. HeelBoneOffset is the heel
		/// bone's local position when HeelBone is set.
		/// </summary>
		protected Vector3 HipSpineOffset;
		protected Vector3 HeelBoneOffset;

		/// <summary>
		/// Optional landmarks: without HeadVertex or FingerTip, ScaleStart uses a fixed height or
		/// armspan. Neck and head endpoints use HeadVertex or else the model height; hand endpoints
		/// always use the armspan.
		/// </summary>
		[Header("Setup")]
		public Transform Suprasternale;
		public Transform HeadVertex;
		public Transform HeelBone;
		public Transform FingerTip;

		/// <summary>
		/// One hand's five finger chains, in thumb, index, middle, ring, pinky order as GetHands
		/// fills them. defaultWidth is the hand's reference width in world units, against which a
		/// target width becomes a spread factor.
		/// </summary>
		[Serializable]
		protected struct scaleableHand
		{
			public scaleableFingerBones[] fingers;
			public scaleableFingerBones thumb
			{
				get { return fingers[0]; }
			}
			public scaleableFingerBones index
			{
				get { return fingers[1]; }
			}
			public scaleableFingerBones middle
			{
				get { return fingers[2]; }
			}
			public scaleableFingerBones ring
			{
				get { return fingers[3]; }
			}
			public scaleableFingerBones pinky
			{
				get { return fingers[4]; }
			}

			public float defaultWidth;

			public void SetLength(float[] fingerlengths, float width)
			{
				// Width factor relative to the reference at the current hand scale: a target of
				// 0.1 with defaultWidth 0.08 and hand x scale 1 gives 1.25. Lengths are passed as
				// absolute values, and slot 2, the middle finger, is not resized or spread by this
				// loop.
				float ws = Mathf.Abs(width) / (defaultWidth * fingers[0].Hand.lossyScale.x);
				for (int i = 0; i < fingers.Length; i++)
					if (i != 2)
						fingers[i].SetLength(Mathf.Abs(fingerlengths[i]), ws);
			}
		}

		/// <summary>
		/// Bones of one finger from the metacarpal to the tip, with the metacarpal's rest pose and
		/// the chain's rest length in hand-local units.
		/// </summary>
		[Serializable]
		protected struct scaleableFingerBones
		{
			public bool thumb;

			public Transform Hand;
			public Transform Metacarpal;
			public Transform ProximalPhalanx;
			public Transform MedialPhalanx;
			public Transform DistalPhalanx;
			public Transform FingerTip;
			public Vector3 defaultPosition;
			public Quaternion defaultRotation;

			/// <summary>
			/// Walks down first children from the given metacarpal. Thumbs have no medial phalanx,
			/// so three hops reach the tip; other fingers take four. Every hop needs a child, or
			/// GetChild throws.
			/// </summary>
			public scaleableFingerBones(Transform finger, bool isThumb)
			{
				thumb = isThumb;

				Hand = finger.parent;
				Metacarpal = finger;

				defaultPosition = Metacarpal.localPosition;
				defaultRotation = Metacarpal.localRotation;

				// Rest length sums the local offsets along the chain; for the thumb the
				// metacarpal's whole offset from the hand counts, for other fingers only its y
				// part.
				float length = 0;
				if (thumb)
				{
					ProximalPhalanx = finger.GetChild(0);
					DistalPhalanx = ProximalPhalanx.GetChild(0);
					FingerTip = DistalPhalanx.GetChild(0);
					MedialPhalanx = null;

					length += defaultPosition.magnitude;
					length += ProximalPhalanx.localPosition.magnitude;
					length += DistalPhalanx.localPosition.magnitude;
					length += FingerTip.localPosition.magnitude;
				}
				else
				{
					ProximalPhalanx = finger.GetChild(0);
					MedialPhalanx = ProximalPhalanx.GetChild(0);
					DistalPhalanx = MedialPhalanx.GetChild(0);
					FingerTip = DistalPhalanx.GetChild(0);

					length += Mathf.Abs(defaultPosition.y);
					length += ProximalPhalanx.localPosition.magnitude;
					length += MedialPhalanx.localPosition.magnitude;
					length += DistalPhalanx.localPosition.magnitude;
					length += FingerTip.localPosition.magnitude;
				}

				defaultLength = length;
			}

			public float defaultLength;

			public void SetLength(float newlength, float widthscale)
			{
				// Rest length in world units at the hand's current x scale; relativelength is the
				// target divided by it. For example, rest 0.08, hand scale 1 and target 0.09 give
				// a uniform metacarpal scale of 1.125, which carries down the whole chain.
				float length = Hand.lossyScale.x * defaultLength;
				float relativelength = (1 / length * newlength);

				Metacarpal.localScale = Vector3.one * relativelength;

				if (!thumb)
				{
					// Captures the proximal phalanx's rotation relative to the hand before the
					// metacarpal turns, so it can be restored at the end and the finger keeps its
					// direction after being fanned out.
					Quaternion r = Quaternion.Inverse(Hand.rotation) * ProximalPhalanx.rotation;

					// Rest direction toward the proximal joint at that joint's distance, with its
					// x pushed away from the metacarpal's x by widthscale; aiming the metacarpal's
					// up axis along it spreads or narrows the finger sideways.
					Vector3 v = defaultRotation * Vector3.up;
					v = v.normalized * ProximalPhalanx.localPosition.magnitude;
					v.x = ((v.x - Metacarpal.localPosition.x) * widthscale) + Metacarpal.localPosition.x;

					Metacarpal.localRotation = Quaternion.LookRotation(defaultRotation * Vector3.forward, v);

					// With z dropped, the tilt from straight up in the x-y plane sets a 1/cos
					// stretch of the proximal phalanx; for example, 20 degrees gives about 1.064.
					v.z = 0;
					float angle = Vector3.Angle(Vector3.up, v) * Mathf.Deg2Rad;
					float scale = 1 / Mathf.Cos(Mathf.Abs(angle));

					ProximalPhalanx.localScale = Vector3.one * scale;

					// Puts back the world rotation captured in r, undoing the turn passed down
					// from the metacarpal.
					ProximalPhalanx.rotation = Hand.rotation * r;
				}
			}
		}

		/// <summary>
		/// Left then right hand, built by GetHands at the end of GetLengths and read by SetLengths.
		/// </summary>
		protected scaleableHand[] Hands;

		/// <summary>
		/// Fills finger slots from each hand bone's children whose names contain "Finger", by the
		/// digit 1 to 5 in the name. The checks are independent, so a name holding several digits
		/// fills several slots, and unmatched slots stay empty structs. Both hands take the left
		/// hand's length times a fixed ratio as reference width: 0.2 gives about 0.089, replacing
		/// the 0.09 set at allocation.
		/// </summary>
		public void GetHands()
		{
			Hands = new scaleableHand[2] { new scaleableHand() { fingers = new scaleableFingerBones[5], defaultWidth = 0.09f }, new scaleableHand() { fingers = new scaleableFingerBones[5], defaultWidth = 0.09f } };

			Transform[] hands = new Transform[2] { GetBone((int)HumanBodyBones.LeftHand), GetBone((int)HumanBodyBones.RightHand) };

			for (int h = 0; h < hands.Length; h++)
			{
				Transform hand = hands[h];
				for (int i = 0; i < hand.childCount; i++)
				{
					Transform fingerBone = hand.GetChild(i);
					string name = fingerBone.name;

					if (name.Contains("Finger"))
					{
						if (name.Contains("1"))
						{
							Hands[h].fingers[0] = new scaleableFingerBones(fingerBone, true);
						}
						if (name.Contains("2"))
						{
							Hands[h].fingers[1] = new scaleableFingerBones(fingerBone, false);
						}
						if (name.Contains("3"))
						{
							Hands[h].fingers[2] = new scaleableFingerBones(fingerBone, false);
						}
						if (name.Contains("4"))
						{
							Hands[h].fingers[3] = new scaleableFingerBones(fingerBone, false);
						}
						if (name.Contains("5"))
						{
							Hands[h].fingers[4] = new scaleableFingerBones(fingerBone, false);
						}
					}
				}

				float handWidthRatio = 0.4449175f; //This has been eyeballed.
				float handLength = getBoneLength(HumanBodyBones.LeftHand); //Default world-space length of the hand.
				Hands[h].defaultWidth = handLength * handWidthRatio;
			}
		}

		/// <summary>
		/// Height and armspan are measured in the avatar root's local space, armspan as twice the
		/// fingertip's sideways distance. Heels are found by name among all descendants, and the
		/// last match visited wins. Bone setup waits for the studio actor's start event when an
		/// actor exists but has not started.
		/// </summary>
		protected override void ScaleStart()
		{
			bodyname = "Default";
			if (HeadVertex)
				ModelSetup.Height = transform.InverseTransformPoint(HeadVertex.position).y;
			else
				ModelSetup.Height = 1.77f;

			if (FingerTip)
				ModelSetup.Armspan = (Mathf.Abs(transform.InverseTransformPoint(FingerTip.position).x) * 2);
			else
				ModelSetup.Armspan = 1.9f;

			ModelSetup.Foot.Length = 0.31f;
			ModelSetup.Foot.Width = 0.1f;
			ModelSetup.Foot.HeelOffset = 0.08f;

			foreach (Transform t in GetComponentsInChildren<Transform>())
			{
				if (t.name.Contains("LeftHeel"))
					ModelSetup.LeftHeel = t;
				else if (t.name.Contains("RightHeel"))
					ModelSetup.RightHeel = t;
			}
			actor = GetComponent<Studio.SmartsuitStudioActor>();
			animator = GetComponent<Animator>();

			// Indexed by HumanBodyBones value; 21 slots cover values 0 to 20.
			Bones = new scalableBone[21];

			if (actor)
			{
				if (actor.ActorStarted)
					InitializeBones();
				else
					actor.OnActorStart += InitializeBones;
			}
			else
				InitializeBones();
		}

		/// <summary>
		/// Suprasternale height over neck height, both along the spine's y axis; stays 1 when no
		/// Suprasternale is set.
		/// </summary>
		protected float supresternalneckratio = 1;

		/// <summary>
		/// For each present bone, stores an endpoint in that bone's local space and its world
		/// length; SetLengths later scales the bone so the endpoint lies at the stored distance.
		/// </summary>
		protected override void GetLengths()
		{
			for (int i = 0; i < Bones.Length; i++)
			{
				if (Bones[i].bone != null)
				{
					if (i == (int)HumanBodyBones.Hips) //Hips
					{
						Transform LeftUpLeg = Bones[(int)HumanBodyBones.LeftUpperLeg].bone;
						Transform RightUpLeg = Bones[(int)HumanBodyBones.RightUpperLeg].bone;
						if (LeftUpLeg != null && RightUpLeg != null)
						{
							int child = (int)childofBone((HumanBodyBones)i);

							Vector3 LocalLeftUpLeg = transform.InverseTransformPoint(LeftUpLeg.position);
							Vector3 LocalRightUpLeg = transform.InverseTransformPoint(RightUpLeg.position);

							// Half the right-to-left upper-leg vector, in world space. hipwidth is
							// the full leg-to-leg distance; hipwidthaxis and hiporigin keep the
							// leg axis and the leg midpoint in hips space.
							Vector3 legdir = (LocalLeftUpLeg - LocalRightUpLeg) / 2;
							Vector3 wordldlegdir = transform.TransformVector(legdir);
							hipwidth = wordldlegdir.magnitude * 2;

							hipwidthaxis = Bones[(int)HumanBodyBones.Hips].bone.transform.InverseTransformVector(wordldlegdir);

							Vector3 avrglocalhips = (LocalLeftUpLeg + LocalRightUpLeg) / 2;
							hiporigin = Bones[(int)HumanBodyBones.Hips].bone.transform.InverseTransformPoint(transform.TransformPoint(avrglocalhips));

							Vector3 neworigin = transform.TransformPoint(avrglocalhips);
							HipSpineOffset = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position) - Bones[i].bone.InverseTransformPoint(neworigin);

							Bones[i].endpoint = wordldlegdir * 2;
						}
						else
						{
							// Without both upper legs the whole loop stops here, so later bones
							// get no endpoint and GetHands is not run.
							Debug.LogWarning("Hip setup incomplete on " + name);
							return;
						}
					}
					else if (i == (int)HumanBodyBones.Spine) //Spine
					{
						SpineNeckOffset = Bones[i].bone.InverseTransformPoint(Bones[(int)HumanBodyBones.Neck].bone.position);
						SpineShoulderOffset = Bones[i].bone.InverseTransformPoint(Bones[(int)HumanBodyBones.LeftShoulder].bone.position);

						if (Suprasternale)
						{
							SuprasternaleOffset = Bones[i].bone.InverseTransformPoint(Suprasternale.position);
							// Only set when Suprasternale exists; otherwise the ratio keeps its
							// earlier value.
							supresternalneckratio = SuprasternaleOffset.y / SpineNeckOffset.y;
						}
						else
						{
							Debug.Log("Suprasternale not found");
						}

						// Spine endpoint points straight up its own y axis to the neck's height,
						// ignoring sideways offset.
						Bones[i].endpoint = new Vector3(0, SpineNeckOffset.y);
					}
					else if (i == (int)HumanBodyBones.Neck) //Neck
					{

						// Neck endpoint reaches the head top, so its length covers neck and head;
						// LengthToBody subtracts the head length to get the neck alone.
						if (HeadVertex)
						{
							Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(HeadVertex.position);
						}
						else
						{
							// Fallback: the point at model height straight above the neck in
							// avatar space.
							Vector3 localpos = transform.InverseTransformPoint(Bones[i].bone.position);
							Vector3 headpos = transform.TransformPoint(new Vector3(localpos.x, ModelSetup.Height, localpos.z));
							Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(headpos);
						}
					}
					else if (i == (int)HumanBodyBones.Chest) //Chest
					{
						// Chest is measured but never rescaled in SetLengths; shoulderwidthaxis
						// keeps the left-minus-right shoulder vector in chest space for the
						// shoulder correction there.
						Bones[i].neverScale = true;
						int child = (int)childofBone((HumanBodyBones)i);
						Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position);
						Vector3 worldShoulderAxis = Bones[(int)HumanBodyBones.LeftShoulder].bone.position - Bones[(int)HumanBodyBones.RightShoulder].bone.position;
						shoulderwidthaxis = Bones[i].bone.InverseTransformVector(worldShoulderAxis);
					}
					else if (i == (int)HumanBodyBones.LeftShoulder || i == (int)HumanBodyBones.RightShoulder)
					{ //Locked to spine and neck
						// Endpoint is the child joint moved further out by the shoulder's own
						// avatar-space x. With a shoulder at x 0.05 and its child at 0.18,
						// differing only in x, the endpoint sits at 0.23, making the length 0.18,
						// the child's distance from the midline.
						int child = (int)childofBone((HumanBodyBones)i);
						Vector3 localbone = transform.InverseTransformPoint(Bones[i].bone.position);
						Vector3 independentbone = transform.TransformVector(new Vector3(localbone.x, 0, 0));
						Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position + independentbone);
					}
					else if (childofBone((HumanBodyBones)i) != HumanBodyBones.Hips)
					{ //All the other bones
						// Bones whose child is not Hips end at their child joint; the branches
						// below handle bones for which childofBone returns Hips.
						int child = (int)childofBone((HumanBodyBones)i);
						Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position);
					}
					else if (i == (int)HumanBodyBones.LeftFoot || i == (int)HumanBodyBones.RightFoot)
					{ //Feet
						// Foot endpoint points down by the spread of its children's local y
						// offsets, with 0 included through the starting min and max: children at
						// 0.05 and -0.08 give 0.13.
						Transform foot = Bones[i].bone;
						float maxY = 0;
						float minY = 0;
						for (int o = 0; o < foot.childCount; o++)
						{
							float offset = foot.GetChild(o).localPosition.y;
							// The difference of the two is the spread of child offsets along y.
							if (offset > maxY)
								maxY = offset;
							if (offset < minY)
								minY = offset;
						}
						Bones[i].endpoint = Vector3.down * Mathf.Abs((maxY - minY));
					}
					else if (i == (int)HumanBodyBones.Head) //Head
					{
						Bones[i].neverScale = true;
						if (HeadVertex)
						{
							Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(HeadVertex.position);
						}
						else
						{
							Vector3 localpos = transform.InverseTransformPoint(Bones[i].bone.position);
							Vector3 headpos = transform.TransformPoint(new Vector3(localpos.x, ModelSetup.Height, localpos.z));
							Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(headpos);
						}
					}
					else if (i == (int)HumanBodyBones.LeftHand || i == (int)HumanBodyBones.RightHand)
					{
						// Hand endpoint sits at half the armspan on the hand's own side, keeping
						// its height and depth; armspan 1.9 gives x of 0.95 or -0.95 in avatar
						// space.
						Vector3 localpos = transform.InverseTransformPoint(Bones[i].bone.position);
						int sign = (int)Mathf.Sign(localpos.x);
						Vector3 handpos = transform.TransformPoint(new Vector3((ModelSetup.Armspan / 2) * sign, localpos.y, localpos.z));
						Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(handpos);
					}

					// World length: the local endpoint passed through the bone's rotation and
					// scale.
					Bones[i].length = Bones[i].bone.TransformVector(Bones[i].endpoint).magnitude;
				}
			}

			if (HeelBone)
				HeelBoneOffset = HeelBone.localPosition;

			GetHands();
		}

		/// <summary>
		/// Writes one value to both sides; spine takes low plus middle back and neck takes neck
		/// plus head, matching how those endpoints were measured. Foot values are copied as they
		/// are, and the name is read as ASCII bytes.
		/// </summary>
		protected override void BodyToLength()
		{
			setBoneLength(HumanBodyBones.Hips, bodydim._hip_width);
			setBoneLength(HumanBodyBones.Spine, bodydim._low_back + bodydim._middle_back); //Technically this is just the spine. Should not affect much do to the drastic spine twist involved.
			setBoneLength(HumanBodyBones.Neck, bodydim._neck + bodydim._head); //this hijacks the actual head vertex, but the ScaleAvatar doesn't really take care of that
			setBoneLength(HumanBodyBones.LeftShoulder, bodydim._shoulder_blade);
			setBoneLength(HumanBodyBones.LeftUpperArm, bodydim._upper_arm);
			setBoneLength(HumanBodyBones.LeftLowerArm, bodydim._forearm);
			setBoneLength(HumanBodyBones.LeftHand, bodydim._hand);
			setBoneLength(HumanBodyBones.RightShoulder, bodydim._shoulder_blade);
			setBoneLength(HumanBodyBones.RightUpperArm, bodydim._upper_arm);
			setBoneLength(HumanBodyBones.RightLowerArm, bodydim._forearm);
			setBoneLength(HumanBodyBones.RightHand, bodydim._hand);

			setBoneLength(HumanBodyBones.LeftUpperLeg, bodydim._thigh);
			setBoneLength(HumanBodyBones.LeftLowerLeg, bodydim._leg);
			setBoneLength(HumanBodyBones.RightUpperLeg, bodydim._thigh);
			setBoneLength(HumanBodyBones.RightLowerLeg, bodydim._leg);

			setBoneLength(HumanBodyBones.LeftFoot, bodydim._foot_length);
			setBoneLength(HumanBodyBones.RightFoot, bodydim._foot_length);

			footheight = bodydim._foot_height;
			heeloffset = bodydim._foot_heel_offset;
			footwidth = bodydim._foot_width;

			bodyname = System.Text.Encoding.ASCII.GetString(bodydim.name);
		}

		/// <summary>
		/// Reads only left-side bones, since BodyToLength writes the same value to both sides.
		/// </summary>
		protected override void LengthToBody()
		{
			bodydim = new Body();
			bodydim._head = lengthof(HumanBodyBones.Head);
			bodydim._neck = lengthof(HumanBodyBones.Neck) - (lengthof(HumanBodyBones.Head));

			float spinelen = lengthof(HumanBodyBones.Spine);
			// The two fractions sum to 1, so the back parts add back up to the spine length: 0.5
			// gives 0.3427 and 0.1573.
			bodydim._middle_back = spinelen * 0.6854100f;
			bodydim._low_back = spinelen * 0.3145900f;
			bodydim._hip = Mathf.Abs(Bones[(int)HumanBodyBones.Hips].bone.lossyScale.y * HipSpineOffset.y);
			bodydim._shoulder_blade = lengthof(HumanBodyBones.LeftShoulder);
			bodydim._upper_arm = lengthof(HumanBodyBones.LeftUpperArm);
			bodydim._forearm = lengthof(HumanBodyBones.LeftLowerArm);
			bodydim._hand = lengthof(HumanBodyBones.LeftHand);
			bodydim._thigh = lengthof(HumanBodyBones.LeftUpperLeg);
			bodydim._leg = lengthof(HumanBodyBones.LeftLowerLeg);
			bodydim._foot_length = lengthof(HumanBodyBones.LeftFoot);
			if (HeelBone)
			{
				// Heel offset scaled by the parent's y scale; z becomes foot height and y the heel
				// offset. Without HeelBone the current footheight and heeloffset fields are used.
				Vector3 heelbonestats = HeelBone.parent.lossyScale.y * HeelBoneOffset;

				bodydim._foot_height = heelbonestats.z;
				bodydim._foot_heel_offset = heelbonestats.y;
			}
			else
			{
				bodydim._foot_height = footheight;
				bodydim._foot_heel_offset = heeloffset;
			}
			bodydim._hip_width = lengthof(HumanBodyBones.Hips);
			bodydim._foot_width = footwidth;

			bodydim.name = System.Text.Encoding.ASCII.GetBytes(bodyname);
		}



		/// <summary>
		/// Each bone is reset to unit scale before measuring, so dividing the target by the
		/// measured endpoint distance gives the exact factor: 0.3 measured and 0.36 wanted give
		/// 1.2. Distances outside 0 to 10000 leave the bone at unit scale.
		/// </summary>
		protected override void SetLengths()
		{
			//Bone scaling
			for (int i = 0; i < Bones.Length; i++)
			{
				if (Bones[i].bone != null)
				{
					if (Bones[i].length > 0 && !Bones[i].neverScale)
					{
						Bones[i].bone.localScale = Vector3.one;
						float currentenndpointdist = Vector3.Distance(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint));
						if (currentenndpointdist > 0 && currentenndpointdist < 10000)
							if (i == (int)HumanBodyBones.LeftShoulder || i == (int)HumanBodyBones.RightShoulder)
							{
								//We need to make some modifications to the left and rightshoulder to compensate for the modified hipwidths.
								float localneckwidth = Bones[(int)HumanBodyBones.Chest].bone.TransformVector(shoulderwidthaxis).magnitude * 0.5f;
								// Shoulders scale only the part past half the shoulder-to-shoulder
								// distance toward the part of the target past half the chest's
								// shoulder axis: measured 0.18, half distance 0.15, target 0.2 and
								// half axis 0.15 give 0.05 / 0.03, about 1.67.
								float halfShoulderDistance = Vector3.Distance(Bones[(int)HumanBodyBones.LeftShoulder].bone.position, Bones[(int)HumanBodyBones.RightShoulder].bone.position) * 0.5f;
								Bones[i].bone.localScale = (Vector3.one / (currentenndpointdist - halfShoulderDistance)) * (Bones[i].length - localneckwidth);
							}
							else
								Bones[i].bone.localScale = (Vector3.one / currentenndpointdist) * Bones[i].length;
					}
				}
			}

			//Root bone scaling
			Bones[(int)HumanBodyBones.Hips].bone.position = transform.position + transform.up * _legLength;

			//Hand scaling

			for (int i = 0; i < 2; i++)
			{
				// After the hips are placed _legLength above the root along its up axis, both
				// hands get the same finger lengths and hand width from the current Body.
				Hands[i].SetLength(new float[5] { bodydim._thumb, bodydim._index_finger, bodydim._middle_finger, bodydim._ring_finger, bodydim._pinky_finger }, bodydim._hand_width);
			}
		}

		/// <summary>
		/// Editor context-menu action that logs the spine length and the two back parts of the
		/// current Body.
		/// </summary>
		[ContextMenu("info")]
		void Info()
		{
			Debug.Log(getBoneLength(HumanBodyBones.Spine));
			Debug.Log(string.Format("bodydim is now: {0} and {1}",bodydim._middle_back,bodydim._low_back));
		}

		private void OnDrawGizmos()
		{
		}
	}
}
