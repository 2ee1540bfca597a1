/*
 * Poses a SmartGloves hand skeleton from per-sensor rotations, clamps joints with JointLimits, and
 * slowly adjusts per-sensor alignment corrections. PoseHandSkeleton is the main path. It prepares
 * the alignment arrays and runs gravity-based vertical alignment, then sets the base and hand
 * bones, the four finger chains and the thumb. Each joint is clamped through ApplyTo, which moves
 * the rotation into the limit space, runs the ShrinkWrapRotation clamps and moves it back. The
 * glove's rotationalignments and rotationalsteps arrays are shared state, and InitAlignmentArray
 * must run before any routine indexes them. In debug mode the limits and sensor frames are drawn
 * with Debug.DrawLine and Debug.DrawRay.
 */
using System;
using NorreNix;
using Studio.Scripts.SmartGloves.Shared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public static class SmartGlovesExtensions
	{
		
		/// <summary>
		/// Conjugates the rotation into limits.space (Inverse(space) * r * space), then
		/// shrink-wraps it, clamps it iteratively to min..max, shrink-wraps it again and conjugates
		/// it back. If space is identity, only the clamp acts.
		/// </summary>
		public static Quaternion ApplyTo(this JointLimits limits, Quaternion localRotation)
		{
			
			Quaternion lr = Quaternion.Inverse(limits.space) * localRotation * limits.space;
			return limits.space
			       * (ShrinkWrapRotation.ShrinkWrap(ShrinkWrapRotation.ArcClampIterative(ShrinkWrapRotation.ShrinkWrap(lr), limits.min, limits.max)))
			       * Quaternion.Inverse(limits.space);
		}

		/// <summary>
		/// Works like ApplyTo, but replaces the iterative clamp with NearestRotationInAxis about
		/// localAxis, passing 5 as its last argument.
		/// </summary>
		public static Quaternion ApplyNearsetTo(this JointLimits limits, Quaternion localRotation, Vector3 localAxis)
		{
			Quaternion lr = Quaternion.Inverse(limits.space) * localRotation * limits.space;
			var a = ShrinkWrapRotation.ShrinkWrap(ShrinkWrapRotation.NearestRotationInAxis(
				ShrinkWrapRotation.ShrinkWrap(lr),
				localAxis, limits.min, limits.max, 5));
			return limits.space * (a) * Quaternion.Inverse(limits.space);
		}


		/// <summary>
		/// The matrix puts the gizmo in limits.space under the given rotation, scaled by size. The
		/// red arc turns about left and spans min.y..max.y, the green arc turns about up and spans
		/// the x range, and the blue arc is drawn at half size, pushed forward, and spans the z
		/// range.
		/// </summary>
		public static void DrawLimits(this JointLimits limits, Vector3 position, Quaternion rotation, float size)
		{
			Matrix4x4 m = Matrix4x4.TRS(position, rotation * limits.space,
				Vector3.one * size);
			Vector3 zero = position;
			Vector3 forw = Vector3.forward * size;
			Vector3 offset = Vector3.up * 0.5f;
			
			DrawSphereArc(zero, m * Vector3.left, m * (Quaternion.Euler((-limits.min.y), 0, 0) * forw), size,
				limits.max.y - limits.min.y, Color.red);
			DrawSphereArc(zero, m * Vector3.up, m * (Quaternion.Euler((0), limits.min.x, 0) * forw), size,
				limits.max.x - limits.min.x, Color.green);
			
			DrawSphereArc(zero + (Vector3)(m*forw/2f), m * Vector3.forward, m * (Quaternion.Euler((0), 0, limits.min.z) * offset), size/2f,
				limits.max.z - limits.min.z, Color.blue);

			// Samples a closed gray outline of 48 segments. Points on a circle of radius 360 are
			// passed through ArcClamp, so the outline shows where the clamp cuts off rotations.
			// For example, i = 12 gives a = π/2 and the unclamped point (0, 360, 0).
			int n = 48;
			for(int i = 0; i < n; i++)
			{
				float a = (1f/n) * i * Mathf.PI * 2f;
				float b = (1f/n) * (i+1) * Mathf.PI * 2f;

				Vector3 d = ShrinkWrapRotation.ShrinkWrap(ShrinkWrapRotation.ArcClamp(
				 new Vector3(Mathf.Cos(a)*360f,Mathf.Sin(a)*360f,0), limits.min, limits.max))* forw;
				 
				Vector3 e = ShrinkWrapRotation.ShrinkWrap(ShrinkWrapRotation.ArcClamp(
				 new Vector3(Mathf.Cos(b)*360f,Mathf.Sin(b)*360f,0), limits.min, limits.max))* forw; 
				Debug.DrawLine(m * d,m * e, Color.gray);
				 
			}
				
			
		}

		/// <summary>
		/// Draws three full circles of 24 points about the up, forward and right axes.
		/// </summary>
		static void Sphere(Vector3 pos, Quaternion rot, float radius, Color color)
		{
			DrawSphereArc(pos, Vector3.up, Vector3.forward, radius, 360, color, 24);
			DrawSphereArc(pos, Vector3.forward, Vector3.up, radius, 360, color, 24);
			DrawSphereArc(pos, Vector3.right, Vector3.forward, radius, 360, color, 24);
		}
		/// <summary>
		/// The frame comes from LookRotation(axis, secondaxis). The arc starts at radius along the
		/// frame's up axis and steps about its z axis by arc/(count-1) degrees, so the last point
		/// lands exactly at arc. For example, arc 360 with count 24 gives steps of about 15.65°. A
		/// count below 3 is raised to 3, and spokes are drawn from pos to both ends.
		/// </summary>
		static void DrawSphereArc(Vector3 pos, Vector3 axis, Vector3 secondaxis , float radius, float arc, Color color, int count = 12)
		{
			Vector3 prev = pos + Quaternion.LookRotation(axis, secondaxis)* Vector3.up * radius;
			Debug.DrawLine(pos, prev, color);
			if(count <3)
				count = 3;

			for(int a = 0; a < count; a++)
			{
				Vector3 next = pos + Quaternion.LookRotation(axis, secondaxis)* Quaternion.Euler(0, 0, (arc/(count-1))*a) * Vector3.up * radius;
				Debug.DrawLine(prev, next, color);
				prev = next;
			}
			Debug.DrawLine(pos, prev, color);
		}
		// Pose the hand skeleton based on SmartGloves sensor data
		public static void Pose(this SmartGloves glove, bool will)
		{
			PoseHandSkeleton(glove);
		}



		/// <summary>
		/// A null transform is only logged. The method does not return, so CopyTransform is still
		/// called with null.
		/// </summary>
		public static void SetBoneBase(this SmartGloves glove, Transform transform)
		{
			if(transform == null)
			{
				Debug.LogError("Transform not set for glove template");
			}
			glove.BoneBase = SmartgloveHelper.CopyTransform(transform, null);
		}

		/// <summary>
		/// Takes the sensor's down direction, projects it onto the YZ plane, and measures its
		/// signed angle from forward about the right axis, minus 90. The identity rotation points
		/// down at +90 and so gives 0.
		/// </summary>
		private static float angleOf(Quaternion sensorlocalrotation)
		{
			Vector3 x = sensorlocalrotation * -Vector3.up;
			x.x = 0;
			return -90f +Vector3.SignedAngle(Vector3.forward, x, Vector3.right);
		}
		
		/// <summary>
		/// Does nothing during playback unless in debug mode, or when continuous vertical alignment
		/// is off.
		/// </summary>
		static void VerticalAlignment(this SmartGloves glove)
		{
			if (glove.IsPlayback && !glove.DebugMode)
				return;
			if (!glove.DoContiniuesVerticalAlignment)
				return;
			for (int i = 0; i < glove.Sensors.Length; i++)
			{
				// Rotates the sensor's body acceleration into the aligned world frame. Only
				// readings whose magnitude is within 0.08 of 1 count as a still step.
				Vector3 acceleration = glove.rotationalignments[i] * glove.Sensors[i].UnityQuaternion *
				                 glove.Sensors[i].UnityBodyAcceleration;
				float gravityDeviation = Mathf.Abs(acceleration.magnitude - 1f);
				float tilt = Vector3.Angle(acceleration.normalized, Vector3.up);
				if (gravityDeviation < 0.08f)
				{
					glove.rotationalsteps[i]++;
					// After more than 25 consecutive still steps with over 2° of tilt, the
					// alignment is pulled toward the rotation that maps the measured acceleration
					// onto up. The pull is 0.001 × steps, so step 26 pulls by 0.026.
					if (glove.rotationalsteps[i] > 25 && tilt > 2f)
					{
						Quaternion b = Quaternion.FromToRotation(acceleration.normalized, Vector3.up) * glove.rotationalignments[i];
						glove.rotationalignments[i] = Quaternion.Lerp(glove.rotationalignments[i], b, 0.001f * glove.rotationalsteps[i]);
					}

					// Capping the counter at 100 limits the lerp factor to 0.1. Any reading that
					// is not still resets the counter to 0.
					glove.rotationalsteps[i] = Mathf.Clamp(glove.rotationalsteps[i], 0, 100);
				}
				else
				{
					glove.rotationalsteps[i] = 0;
				}
			}
		}

		/// <summary>
		/// A null or too-short alignment array is replaced with identities, while a longer one is
		/// kept. A null steps array makes the ?. comparison unequal, so that array is allocated
		/// too.
		/// </summary>
		static void InitAlignmentArray(this SmartGloves glove)
		{
			if (glove.rotationalignments == null || glove.rotationalignments.Length < glove.Sensors.Length)
			{
				glove.rotationalignments = new Quaternion[glove.Sensors.Length];
				for (int i = 0; i < glove.Sensors.Length; i++)
				{
					glove.rotationalignments[i] = Quaternion.Euler(0f, 0f, 0f);
				}
			}
			if (glove.rotationalsteps?.Length != glove.rotationalignments.Length)
			{
				glove.rotationalsteps = new int[glove.Sensors.Length];
			}
		}
		static void GyroAlign(this SmartGloves glove)
		{
			InitAlignmentArray(glove);
			if (glove.IsPlayback)
				return;
			VerticalAlignment(glove);
		}

		/// <summary>
		/// Returns the smallest rotation that levels the rotated up axis. It targets world down
		/// when the axis points below the horizon, so a sensor upside down is not flipped over.
		/// </summary>
		private static Quaternion getUp(Quaternion current)
		{
			Vector3 v = current * Vector3.up;
			if(v.y < 0)
			{
				return Quaternion.FromToRotation(v, Vector3.down);
			}
			return Quaternion.FromToRotation(v, Vector3.up);
		}

		/// <summary>
		/// Only runs when both right axes are within 30° of horizontal (|y| &lt; 0.5). Each heading
		/// is leveled with getUp and flattened. If the headings differ by more than slack degrees,
		/// the alignment for index is moved 2% toward matching the reference sensor, whose heading
		/// is first turned by offset degrees about y.
		/// </summary>
		static void Align(this SmartGloves glove, int index, float offset = 0, float slack = 5, int indexto = 6)
		{
			Quaternion outof = glove.rotationalignments[index] * glove.Sensors[index].UnityQuaternion;
			Quaternion intro = glove.rotationalignments[indexto] * glove.Sensors[indexto].UnityQuaternion;

			Vector3 v1 = (outof) * Vector3.right;
			Vector3 v2 = (intro) * Quaternion.Euler(0, offset, 0) *Vector3.right;
			
			Debug.DrawRay(new Vector3(-index / 10f, 1, 0), v1 * 0.25f, Color.green);
			Debug.DrawRay(new Vector3(-.6f, 1, 0), v2 * 0.25f, Color.magenta);

			if (Mathf.Abs(v1.y) < .5f && Mathf.Abs(v2.y) < .5f)
			{
				
				v1 = getUp(outof)* v1;
				v2 = getUp(intro)* v2;
				
				Debug.DrawRay(new Vector3(-index / 10f, 1, 0), v1 *0.5f, Color.green);
				Debug.DrawRay(new Vector3(-indexto/ 10f, 1, 0), v2 *0.5f, Color.magenta);
				v1.y = 0;
				v1.Normalize();
				v2.y = 0;
				v1.Normalize();
				if (Vector3.Angle(v1, v2) > slack)
				{
					Quaternion rota = Quaternion.FromToRotation(v1, v2) * (glove.rotationalignments[index]);
					
					glove.rotationalignments[index] = Quaternion.Lerp(glove.rotationalignments[index], rota, 0.02f);
				}
			}
           
                
		}
		/// <summary>
		/// Silently skips gloves with fewer than 7 sensors or no BoneBase, because indices up to 6
		/// are read below.
		/// </summary>
		public static void PoseHandSkeleton(this SmartGloves glove)
		{
			// Ensure we have enough sensor data and a valid bone base
			if (glove.Sensors.Length < 7 || glove.BoneBase == null)
			{
				return;
			}
			if(glove.IsPlayback && !glove.DebugMode)
				glove.GetOffsetsFromRaw();

			InitAlignmentArray(glove);
			VerticalAlignment(glove);

			// Define reference indices for wrist and finger Sensors
			int wristIndex = 6;
			int wristInnerindex = 5;

			// In debug mode the bind positions of the skeleton become origins for the limit
			// gizmos: fingerPos[1..4] serves the finger loop and fingerPos[0] the thumb.
			Vector3 dummyBodyPosition = glove.DebugMode ? glove.BoneBase.children[0].Position : Vector3.zero;
			Vector3[] fingerPos = (glove.DebugMode)
				? new Vector3[]
				{
					//wrist
					glove.BoneBase.children[0].children[0].Position,
					//thumb
					glove.BoneBase.children[0].children[1].children[0].Position,
					//Pointer
					glove.BoneBase.children[0].children[2].children[0].Position,
					//Middle
					glove.BoneBase.children[0].children[3].children[0].Position,
					//Ring
					glove.BoneBase.children[0].children[4].children[0].Position
				}
				: new Vector3[]
				{
					Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
				};
			// Calculate the target pose for the wrist based on the wrist and forearm Sensors
			Pose wristPose = new Pose(
				glove.Sensors[wristIndex].position + glove.WorldRotation(wristIndex) * glove.Sensors[wristInnerindex].position,
				glove.WorldRotation(wristIndex) * glove.WorldRotation(wristInnerindex) * Quaternion.Euler(0, 0, 180));
			
			wristPose.position = Vector3.up;
			Quaternion originallocalrot = glove.BoneBase.localRotation;
			Quaternion prevrot = glove.BoneBase.children[0].localRotation;
			// Apply the wrist rotation to the first child bone
			wristPose.rotation = glove.WorldRotation(wristInnerindex);

			// The base bone takes the inner sensor's world rotation after its sensor-to-bone
			// mounting rotation is removed.
			glove.BoneBase.localRotation = wristPose.rotation
			                                * Quaternion.Inverse(glove.BoneBase.sensorRotation);

			// Without sensor positions, the base is pinned to the origin.
			if (!glove.sensorsHasPosition)
			{
				glove.BoneBase.localPosition = Vector3.zero;
			}

			// Calculate the relative rotation between the wrist and forearm Sensors

			Quaternion bonerot = glove.WorldRotation(wristIndex);

			// Expresses the hand sensor (6) in the inner sensor's (5) frame. This becomes the hand
			// bone's local rotation once its mounting rotation is removed.
			Quaternion relative = Quaternion.Inverse(glove.WorldRotation(wristInnerindex)) * (bonerot);

			glove.BoneBase.children[0].localRotation = relative
			                                             * Quaternion.Inverse(glove.BoneBase.children[0].sensorRotation);
			// Records the hand bone's rotation before clamping, so the base can absorb the
			// clamped-away part.
			Quaternion bone1rot = glove.BoneBase.children[0].Rotation;

			// The wrist is limited to ±45° in x and ±90° in y, with z fixed at 0, in a frame
			// turned 90° about x.
			JointLimits limits = new JointLimits()
			{ min = new Vector3(-45, -90, 0), max = new Vector3(45, 90, 0), space = Quaternion.Euler(90, 0, 0)};
			Quaternion clampedLocalRotation = limits.ApplyTo(glove.BoneBase.children[0].localRotation);;
			
			
			Quaternion localrottmp = glove.BoneBase.localRotation * clampedLocalRotation;
			// The new base equals bone1rot * Inverse(clamped), and the hand's local rotation
			// becomes exactly clamped. Their product stays bone1rot, so any excess beyond the
			// limits moves from the wrist into the base.
			Quaternion localRotationsOffset = bone1rot* Quaternion.Inverse(localrottmp);
			
			glove.BoneBase.localRotation = localRotationsOffset * glove.BoneBase.localRotation;

			glove.BoneBase.children[0].localRotation = Quaternion.Inverse(glove.BoneBase.localRotation) * bone1rot;

			if(glove.DebugMode)
			{
				limits.DrawLimits(dummyBodyPosition, glove.BoneBase.localRotation, 0.08f);
			}
			
			if (glove.DoLimitRealignment)
			{
				// Feeds the base offset back into the inner sensor's alignment at 1% per frame.
				if ((glove.IsLive || glove.DebugMode))
				{
			  	glove.rotationalignments[wristInnerindex] = Quaternion.Lerp(glove.rotationalignments[wristInnerindex], localRotationsOffset * glove.rotationalignments[wristInnerindex], 0.01f);
				}
			}
			
			
			Pose debugPose = new Pose(glove.BoneBase.localPosition + glove.BoneBase.localRotation  * glove.BoneBase.children[0].localPosition,
				glove.BoneBase.localRotation * glove.BoneBase.children[0].localRotation);
            
			BoneStruct handBone = glove.BoneBase.children[0];
			Quaternion wristRotation = glove.WorldRotation(wristIndex);
			Vector3 Localcorrection = Vector3.zero;
			if (glove.DebugMode)
			{
				for (int i = 0; i < glove.Sensors.Length; i++)
				{
					// Each sensor's frames are drawn in a row at x = -i/10, with right-hand gloves
					// offset 0.1 in z.
					Vector3 position =  new Vector3 (-i/10f, 1,glove.Left ? 0  : .1f);
					Quaternion rotation = glove.rotationalignments[i] * glove.Sensors[i].UnityQuaternion;
					Quaternion orot = glove.rotationalignments[i];
					Vector3 acc = glove.Sensors[i].UnityBodyAcceleration;
					Vector3 gyro = glove.Sensors[i].UnityGyro;
					Vector3 calculatedg =  glove.worldAcceleration(i);
					bool overflow =  glove.Sensors[i].GyroOverflow;
					Debug.DrawRay(position, rotation * Vector3.forward * 0.1f, Color.blue);
					Debug.DrawRay(position, rotation * Vector3.right * -0.1f, Color.red);
					Debug.DrawRay(position, rotation * Vector3.up * 0.1f, Color.green);
					if(i == wristIndex)
						Debug.DrawRay(position, Vector3.down , Color.gray);
					if(overflow)
						Debug.DrawRay(position, Vector3.up , Color.red,0.4f);
					
					Debug.DrawRay(position, orot * Vector3.forward * 0.02f, Color.blue);
					Debug.DrawRay(position, orot * Vector3.right * 0.02f, Color.red);
					Debug.DrawRay(position, orot * Vector3.up * 0.02f, Color.green);
					Debug.DrawRay(position, calculatedg * 0.1f, Color.cyan);
					Debug.DrawRay(position, glove.rotationalignments[i] * glove.Sensors[i].UnityQuaternion * glove.Sensors[i].UnityGyro * 0.1f, Color.magenta);
					
					Localcorrection += (calculatedg - Vector3.up)/glove.Sensors.Length; 
				}
			}
			
			// Update the finger bones based on the Sensors data from other fingers
			for (int i = 1; i < 5; i++)
			{
				// Right hands read sensors 1..4. Left hands read them mirrored: i = 1 reads sensor
				// 3 and i = 4 reads sensor 0.
				int index = glove.Left ? 4 - i : i;
				Quaternion fingerRotation = glove.WorldRotation(index) * glove.BoneBase.children[0].sensorRotation;
				// The finger sensor is expressed relative to the hand sensor.
				fingerRotation = Quaternion.Inverse(wristRotation)* glove.WorldRotation(index) * glove.BoneBase.children[0].sensorRotation;
				
				BoneStruct bone = glove.BoneBase.children[0].children[i];
				BoneStruct child = bone.children[0];
				
				// Calculate the relative rotation between the other finger and wrist Sensors
				Quaternion relativeRotation = Quaternion.Inverse(bone.localRotation);
				if (glove.sensorsHasPosition)
				{
					// Finds the point where the last joint's sensor should sit and the point where
					// the bone chain currently puts it, both in the hand sensor frame. The child
					// then aims its down axis along the difference, the next joint takes the
					// remaining rotation, and the tip gets two thirds of that.
					Vector3 shouldBeAtSensorPos = glove.Sensors[index].position - glove.WorldRotation(index) * child.children[0].sensorRotation * child.children[0].sensorPosition;
					Vector3 atBonePos = Quaternion.Inverse(handBone.sensorRotation)* (bone.localPosition + bone.localRotation * child.localPosition - handBone.sensorPosition);
					Vector3 correction = Quaternion.Inverse(bone.localRotation) * handBone.sensorRotation * (shouldBeAtSensorPos - atBonePos);
					child.localRotation = Quaternion.FromToRotation(Vector3.down, correction);
					Quaternion currentrot = relativeRotation * fingerRotation;
					Quaternion boneOffset = Quaternion.Inverse(child.localRotation)* currentrot;
					child.children[0].localRotation = boneOffset;
					child.children[0].children[0].localRotation =
						Quaternion.Lerp(Quaternion.identity, boneOffset, (2f/3f));
				}
				else
				{
					// Splits the curl: the base keeps the rotation minus half the curl about x,
					// and the middle joint gets the other half. For a curl of 60°, that is 30°
					// each, and the tip adds 20°.
					float curlAngle = angleOf(relativeRotation * fingerRotation);
					Quaternion currentRotation = (relativeRotation * fingerRotation);
					Quaternion baseRotation = currentRotation * Quaternion.Euler(-curlAngle/2,0,0);
					Quaternion middleRotation = Quaternion.Inverse(baseRotation) * currentRotation;
					child.localRotation = baseRotation;
					child.children[0].localRotation = middleRotation;
					child.children[0].children[0].localRotation = Quaternion.Euler(curlAngle/3f, 0, 0);
					
					
					
					// Finger roots are limited to ±15° in x and -15..110° in y.
					JointLimits limits2 = new JointLimits()
					{ min = new Vector3(-15, -15, 0), max = new Vector3(15, 110, 0), space = Quaternion.Euler(90, 0, 0)};
					Quaternion clampedBaseRotation = limits2.ApplyTo(baseRotation);;

					Quaternion bone2originalrot = child.parent.Rotation;
					Quaternion unclampedRotation = bone2originalrot *  baseRotation;
					Quaternion jointlimistresult = bone2originalrot *  clampedBaseRotation;
					// The angle of the realignment is the size of the correction the limits
					// imposed.
					Quaternion realignment = ShrinkWrapRotation.WorldRotation(unclampedRotation, jointlimistresult);
					float angleerror = Quaternion.Angle(Quaternion.identity, realignment);
					
					if (glove.DoLimitRealignment)
					{
						// && binds before ||, so live gloves realign whatever the error, while
						// debug mode realigns only above 5°.
						if (glove.IsLive || glove.DebugMode && angleerror > 5f)
						{
							glove.rotationalignments[index] = Quaternion.Lerp(glove.rotationalignments[index], realignment * glove.rotationalignments[index], 0.01f);
						}
					}
					
					Vector3 shouldBeAt = child.Position;
					if(glove.DebugMode)
						(new JointLimits()
						{ min = new Vector3(-15, -15, 0), max = new Vector3(15, 110, 0), space = Quaternion.Euler(90, 0, 0)}).DrawLimits(fingerPos[i], bone2originalrot, 0.09f);
					// Overwrites the unclamped base rotation set above with the clamped one.
					child.localRotation = limits2.ApplyTo(baseRotation);

					
				}
				
			}
			
			// Update the remaining finger bone
			BoneStruct thumbRoot = glove.BoneBase.children[0].children[0];
			// The thumb reads sensor 0 on right hands and sensor 4 on left hands, matching the
			// mirrored finger mapping.
			int thumbSensorIndex = glove.Left ? 4 : 0;
			Quaternion originalrot = thumbRoot.zeroRotation;
            Quaternion boneOffset2 = Quaternion.Inverse(originalrot) * glove.WorldRotation(thumbSensorIndex);
			boneOffset2 = Quaternion.Inverse(glove.WorldRotation(wristIndex) * originalrot) * glove.WorldRotation(thumbSensorIndex) * glove.BoneBase.children[0].sensorRotation;

			Quaternion glovethumbrot = glove.WorldRotation(thumbSensorIndex) * glove.BoneBase.children[0].sensorRotation;
			// The thumb sensor is expressed relative to the hand sensor.
			glovethumbrot = Quaternion.Inverse(wristRotation) * glove.WorldRotation(thumbSensorIndex) * glove.BoneBase.children[0].sensorRotation;
			
			int thumbTwist = glove.Right ? 90 : -90;
			
			// Twist is pinned at ±90° because min.z equals max.z. The x range is mirrored between
			// hands, and y spans -5..60°.
			JointLimits thumbLimit = new JointLimits()
			{ min = new Vector3(glove.Right ? -60 :- 90, -5, thumbTwist), max = new Vector3(glove.Right ? 90 : 60, 60, thumbTwist), space = Quaternion.Euler(90, 0, 0)};
			
			
			Quaternion clampedThumbRotation = thumbLimit.ApplyTo(glovethumbrot);;
			
			boneOffset2 = originalrot;
			thumbRoot.localRotation = originalrot;
			// This reduces to Inverse(originalrot) * clamped, the clamped thumb expressed relative
			// to its rest rotation. The root then takes 25% of it and the child keeps the rest.
			thumbRoot.children[0].localRotation = Quaternion.Inverse(wristRotation*originalrot) * (wristRotation *  clampedThumbRotation)   ;
			Quaternion res = originalrot * thumbRoot.children[0].localRotation;
			thumbRoot.localRotation = originalrot * Quaternion.Lerp(Quaternion.identity,thumbRoot.children[0].localRotation, 0.25f);
			thumbRoot.children[0].localRotation = Quaternion.Lerp(thumbRoot.children[0].localRotation, Quaternion.identity,0.25f);
			
			if(glove.DebugMode)
			{
				thumbLimit.DrawLimits(fingerPos[0], wristRotation, 0.09f);
			}

			// The tip curls by two thirds of the child's angle, clamped to -90..30. For example,
			// 60° gives 40°, which is clamped to 30°.
			thumbRoot.children[0].children[0].localRotation = Quaternion.Euler(Mathf.Clamp(angleOf(thumbRoot.children[0].localRotation)*2f/3f, -90, 30), 0, 0);
			if (glove.DoLimitRealignment)
			{
				if ((glove.IsLive || glove.DebugMode))
				{
			     		
			    	// Same realignment as the fingers, but applied only above 5° in both live and
			    	// debug modes.
			    	Quaternion unclampedRotation =  wristRotation * glovethumbrot ;
			    	Quaternion jointlimistresult = wristRotation *  clampedThumbRotation ;
			    	Quaternion realignment = ShrinkWrapRotation.WorldRotation(unclampedRotation, jointlimistresult);
			    	float angleerror = Quaternion.Angle(Quaternion.identity, realignment);
			    	if (angleerror>5f)
			    	{
			    		glove.rotationalignments[thumbSensorIndex] = Quaternion.Lerp(glove.rotationalignments[thumbSensorIndex],  realignment  * glove.rotationalignments[thumbSensorIndex], 0.01f);
			    		Debug.DrawRay(thumbRoot.Position, wristRotation * Vector3.down * 0.15f * angleerror, Color.green);
			    	}
				}
			}

			// Adjust the position of the dummy body if applicable
			Vector3 wristPos = -glove.BoneBase.children[0].Position;
			// Offsets the base by the negated hand-bone position plus a fixed lift, shifted 0.2 in
			// x to the right for right hands and to the left otherwise.
			glove.BoneBase.localPosition = (wristPos + new Vector3(glove.Right ? 0.2f : -0.2f, 1.5f, 0.5f));
			glove.SetPosed();
		}
	}
}
