/*
 * Two-bone inverse kinematics for humanoid rigs. A Limp is an upper, lower and end transform plus
 * a hinge axis, and the IKTools extension methods measure such a limb and pose it. Every posing
 * method ends in RePose, which solves the triangle made by the two bone lengths and the target
 * distance, then rotates the upper and lower bones. SlideParent and PullParent first move or turn
 * the limb's parent so the target comes within reach. IKbody builds four limbs from a humanoid
 * Animator, copies current end positions into goal transforms (SetTargets) and later drives the
 * limbs back to them (PoseIt).
 */
using UnityEngine;


namespace Jalvorix.Smartsuit.Kinematics
{
	public static class IKTools {
		/// <summary>
		/// Law of cosines: returns, in degrees, the angle opposite side A of a triangle with sides
		/// A, B and C. Example: A=5, B=3, C=4 gives acos((9+16-25)/24) = acos(0) = 90. The lengths
		/// must form a real triangle, which TrianglesFromLengths checks first, or Acos yields NaN.
		/// </summary>
		static float Angleof( float A, float B, float C)
		{
			return 180 / Mathf.PI * Mathf.Acos((((B*B)+(C*C))-(A*A))/(2*B*C));
		}

		/// <summary>
		/// Length of the other leg of a right triangle from one leg and the hypotenuse, e.g. 3 and
		/// 5 give 4. Returns 0 instead of a root of a negative number when the leg exceeds the
		/// hypotenuse.
		/// </summary>
		public static float LegLengthOfTriangle(float legA, float hypotenuse)
		{
			if(legA > hypotenuse) 
				return 0;
			return Mathf.Sqrt(hypotenuse*hypotenuse - legA*legA);   // AKA pythagoras 
		
		}
		// returns angle A and B and C
		public static Vector3 TrianglesFromLengths(float dA ,float dB , float dC)
		{
			Vector3 ABC;
			// Flat triangles are settled before Angleof runs. If B and C together are shorter than
			// A, all 180 degrees go to A, e.g. (3,1,1) gives (180,0,0).
			if (dB + dC < dA)
				return new Vector3(180, 0, 0); 
			// If B and C differ by more than A, the longer of them cannot be closed, so its
			// opposite angle takes the 180: (1,3,1) gives (0,180,0) and (1,1,3) gives (0,0,180).
			if (Mathf.Abs(dC - dB) > dA)
			{
				if (dC < dB)
				{
					return new Vector3(0, 180, 0);
				}
				return new Vector3(0, 0, 180);
			}

			// x is the angle opposite A and y the angle opposite B. z, opposite C, is the
			// remainder, so the three always sum to 180. Example: (5,3,4) gives x=90, y≈36.87,
			// z≈53.13.
			ABC.x = Angleof(dA, dB, dC);
			ABC.y = Angleof(dB, dA, dC);
			ABC.z = 180f - ABC.x - ABC.y;
			return ABC;
		}


		

		/// <summary>
		/// Lets RePose choose the bend plane from the current bend and the hinge axis. The zero
		/// knee target is ignored because autoKnee stays true.
		/// </summary>
		public static void Pose(this Limp limp, Vector3 target)
		{
			RePose(limp, target, Vector3.zero);
		}

		/// <summary>
		/// Keeps the end where it is and re-bends the limb toward kneeTarget, a world position.
		/// With autoKnee false, RePose uses kneeTarget minus the upper joint as its bend reference.
		/// </summary>
		public static void PoseKnee(this Limp limp, Vector3 kneeTarget)
		{
			RePose(limp, limp.end.position, kneeTarget, false);
		}

		/// <summary>
		/// Slides the parent along slideAxis first so the target can be reached, then solves and
		/// restores the end rotation read after the slide.
		/// </summary>
		public static void Pose(this Limp limp, Vector3 target, Vector3 slideAxis)
		{
			SlideParent(limp, target, slideAxis);
			var orientation = limp.end.rotation;
			RePose(limp, target, Vector3.zero);
			limp.end.rotation = orientation;
		}

        /// <summary>
        /// With forceparent, PullParent first turns the parent just far enough for a full-length
        /// limb to reach the target. The end then takes the given world rotation instead of its
        /// previous one.
        /// </summary>
        public static void Pose(this Limp limp, Vector3 target, Quaternion orientation, bool forceparent)
        {
            if(forceparent)
                PullParent(limp, target, 1);// pull parent
            RePose(limp, target, Vector3.zero);
            limp.end.rotation = orientation;

        }

        public static void Pose(this Limp limp, Vector3 target, Quaternion orientation)
        {

            RePose(limp, target, Vector3.zero);
            limp.end.rotation = orientation;

        }

        // transform version

        public static void Pose(this Limp limp, Transform target , bool usetargetorientation = false)
		{
			// Only the target's position is solved for. Its rotation is copied to the end only
			// when usetargetorientation is set; otherwise RePose restores the end's previous
			// rotation.
			RePose(limp, target.position, Vector3.zero);
			if(usetargetorientation)
				limp.end.rotation = target.rotation;
		}


		
		/// <summary>
		/// Offset is world-space and relative to the end's current position, e.g. (0, 0.1, 0) lifts
		/// a hand by 0.1 units.
		/// </summary>
		public static void Push(this Limp limp, Vector3 offset)
		{
			RePose(limp, limp.end.position+offset, Vector3.zero);
		}

		/// <summary>
		/// Reach of the limb with both bones in line: upper-to-lower plus lower-to-end, measured
		/// from the live transforms on every call.
		/// </summary>
		public static float FullLength(this Limp limp)
		{
			return (limp.upper.position - limp.lower.position).magnitude + (limp.lower.position - limp.end.position).magnitude;
		}

		/// <summary>
		/// Straight-line upper-to-end distance over FullLength, cubed. A straight limb gives 1 and
		/// a half-extended one (ratio 0.5) gives 0.125, so the value stays low until the limb is
		/// nearly straight.
		/// </summary>
		public static float Extension(this Limp limp)
		{
			return Mathf.Pow(1f / limp.FullLength() * (limp.upper.position - limp.end.position).magnitude ,3); 
		}

		/// <summary>
		/// Unsigned angle in degrees between the two bone directions: 0 for a straight limb,
		/// growing as it folds.
		/// </summary>
		public static float BendAngle(this Limp limp)
		{
			return Vector3.Angle( (limp.upper.position - limp.lower.position).normalized , (limp.lower.position - limp.end.position).normalized);
		}

		/// <summary>
		/// The hinge axis is carried by the rotation that maps upper-minus-end onto world up. It is
		/// then flattened onto the horizontal plane and measured as a signed angle from world
		/// forward about up, minus 90.
		/// </summary>
		public static float TwistAngle(this Limp limp)
		{
			var target = limp.end.position;
			var joint = limp.upper.position;
			var axis = limp.Axis();

			var rotatewidget =  Quaternion.FromToRotation(joint - target, Vector3.up) * axis;

			var projectedAxis = Vector3.ProjectOnPlane(rotatewidget ,Vector3.up);
			return Vector3.SignedAngle(Vector3.forward ,projectedAxis.normalized, Vector3.up)-90;
		}

		/// <summary>
		/// Point on the upper-to-end line nearest the middle joint (the foot of the perpendicular
		/// from it). BendAngle adds a twist direction to this point to build a knee target.
		/// </summary>
		public static Vector3 MiddlePoint(this Limp limp)
		{
			var jointOrigin = limp.upper.position;
			var jointExtremity = limp.lower.position;
			var endEffector = limp.end.position;

			return jointOrigin + Vector3.Project(jointExtremity - jointOrigin , endEffector-jointOrigin);
		}

		/// <summary>
		/// Unit direction perpendicular to the upper-to-end line: world forward turned by angle
		/// about up, then carried by the rotation mapping up onto upper minus end.
		/// </summary>
		public static Vector3 TwistTarget(this Limp limp, float angle)
		{
			return Quaternion.FromToRotation(Vector3.up, limp.upper.position - limp.end.position )* Quaternion.Euler(0,angle,0) * Vector3.forward;
		}

		/// <summary>
		/// The two bone lengths are laid in one plane with the lower bone turned by angle. The
		/// length of their sum becomes the new upper-to-end distance. Example: bones 0.4 and 0.3
		/// give 0.7 at angle 0 (straight) and 0.5 at angle 90.
		/// </summary>
		public static void BendAngle(this Limp limp, float angle, float twist)
		{
			var jointOrigin = limp.upper.position;
			var target = limp.end.position;

			var jointLength = (limp.lower.position - limp.upper.position).magnitude;
			var endEffectorLength = (limp.end.position - limp.lower.position).magnitude;


			var jointDirection = Vector3.left * jointLength;
			var endEffectorDirection = (Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.left) * endEffectorLength;

			var projectedVector = jointDirection + endEffectorDirection;
			// The end keeps its current direction from the upper joint; only its distance changes.
			var projectedEndeffectorPosition = jointOrigin + ((target - jointOrigin).normalized * projectedVector.magnitude);

			// Knee target is the middle point plus the unit twist direction. It is passed with
			// autoKnee false so the twist alone sets the bend plane.
			var recalculatedJointTarget = limp.MiddlePoint() + limp.TwistTarget(twist);

			RePose(limp, projectedEndeffectorPosition, recalculatedJointTarget,false);

		}


		public static float DistanceTo(this Limp limp, Vector3 target)
		{
			return (target - limp.upper.position).magnitude;
		}

		/// <summary>
		/// Reachable when the target is no farther from the upper joint than the straight limb;
		/// equality counts as reachable.
		/// </summary>
		public static bool CanReach(this Limp limp, Vector3 targetposition)
		{
			return limp.FullLength() >= (targetposition - limp.upper.position).magnitude;
		}

		/// <summary>
		/// Offset along upper-to-target equal to how far the target lies beyond FullLength plus
		/// feather, never negative. Example: target 1.2 away, FullLength 1.0, feather 0.05 gives a
		/// vector of length 0.15; any target within 1.05 gives zero.
		/// </summary>
		public static Vector3 MoveToReach(this Limp limp, Vector3 targetposition, float feather = 0f)
		{
			var delta = (targetposition - limp.upper.position);
			var overshoot = delta.magnitude - limp.FullLength() - feather;

			return delta.normalized * Mathf.Max(0, overshoot);
		}

		/// <summary>
		/// Translates upper's parent so the upper joint ends exactly FullLength from the target,
		/// moving only along slideAxis. The joint-to-target offset is split into a part across
		/// slideAxis, which a slide cannot change, and a part along it, which is recomputed.
		/// </summary>
		public static void SlideParent(Limp limp, Vector3 targetposition,Vector3 slideAxis, bool push = false)
        {
            if (float.IsNaN(targetposition.x))
            {
                return;
            }

            Transform parentTransform = limp.upper.parent;
            Vector3 parentJoint = limp.upper.position;
			float full = limp.FullLength();

            Vector3 fromParent = parentJoint - targetposition;
            Vector3 parentEffectorProjected = Vector3.ProjectOnPlane(fromParent, slideAxis);
            float parentEffectorDist = parentEffectorProjected.magnitude;

            // If the part across the axis alone exceeds the limb, no slide can bring the target in
            // reach. Nothing moves, a warning is logged and a magenta debug ray along slideAxis is
            // shown for 10 seconds.
            if (parentEffectorDist > full)
            {
                // IK unsolvable
                Debug.LogWarning("IK Actor Slide Parent is unsolvable because target is too far away from origin");
                Debug.DrawRay(parentJoint, slideAxis, Color.magenta, 10);
                return;
            }
            else
            {
                // IK solution found
                float tangentLength = LegLengthOfTriangle(parentEffectorDist, full);

                // The along-axis length comes from Pythagoras so the new joint-to-target distance
                // equals FullLength. For example, across 0.6 and FullLength 1.0 give 0.8 along the
                // axis, on the same side of the target as the joint now is.
                Vector3 p = Vector3.Project(fromParent, slideAxis).normalized;
                Vector3 parentJointtarget = targetposition + parentEffectorProjected + p * tangentLength;
                Vector3 slide = parentJointtarget - targetposition;
                // slide has length FullLength by construction, so this is true whenever the target
                // is already closer than FullLength. Without push the parent stays put, so only
                // out-of-reach targets cause a slide.
                if (slide.magnitude > fromParent.magnitude && !push)
                {
                    return; // skip if slide axis too long and not enabled
                }

                // Moving the parent by the joint's needed displacement carries the upper joint to
                // parentJointtarget, since a child follows its parent's translation.
                Vector3 newParentPosition = parentTransform.position + parentJointtarget - parentJoint;
                if (float.IsNaN(newParentPosition.x))
                {
                    Debug.LogError("IK Actor Slide Parent has NAN's");
                    Debug.LogError($"Parent.position:{parentTransform.position} parentJointtarget:{parentJointtarget} parentJoint:{parentJoint} slideAxis:{slideAxis}");
                    Debug.Log($"parentJointtarget = {targetposition} + {parentEffectorProjected} + {p} * {tangentLength}");
                    Debug.DrawRay(parentTransform.position, slideAxis, Color.magenta, 30);

                    return;
                }

                parentTransform.position = newParentPosition;
            }
        }
		








		/// <summary>
		/// Turns upper's parent about its own pivot so a limb of length FullLength times maxLength
		/// can reach the target. In the triangle of target distance, pivot-to-upper arm and reach,
		/// triangleValues.z is the angle at the pivot when the limb just touches the target.
		/// </summary>
		public static void PullParent(Limp limp, Vector3 targetposition, float maxLength = 1)
		{
			if (float.IsNaN(targetposition.x))
			{
				return;
			}
			Transform parent = limp.upper.parent;
			Vector3 parentJoint = limp.upper.position - parent.position;
			Vector3 parentEffector = targetposition - parent.position;
			float parentEffectorDist = parentEffector.magnitude;

			// check rotation is possible given the lengths
			Vector3 triangleValues = TrianglesFromLengths(parentEffectorDist, parentJoint.magnitude, limp.FullLength()*maxLength);
			// The parent turns only by how much the current pivot angle exceeds z, clamped at 0 so
			// a target already in reach causes no turn. A target beyond arm plus reach gives z=0
			// and a full turn; a reach longer than arm plus target distance gives z=180 and no
			// turn.
			float angle = Mathf.Max(0f, Vector3.Angle(parentJoint, parentEffector) - triangleValues.z);
			// RotateTowards caps the step at angle degrees toward the world rotation that would
			// aim the upper joint straight at the target.
			parent.rotation = Quaternion.RotateTowards( parent.rotation, Quaternion.FromToRotation(parentJoint, parentEffector) * parent.rotation,angle);
		}






		/// <summary>
		/// Computes the bend reference RePose would derive for a target without posing anything. It
		/// returns it as an offset from upper, or as a world point when worldspace is set.
		/// </summary>
		public static Vector3 AutoEstimateKneeTargetPosition(this Limp limp,Vector3 targetposition, float minAngle = 15, float maxAngle = 30, bool worldspace = false)
        {
            float axisSign = (limp.flipAxis) ? -1 : 1;
            Vector3 a = limp.upper.position - limp.lower.position;
            Vector3 b = limp.lower.position - limp.end.position;
            Vector3 c = targetposition - limp.upper.position;
            Vector3 d = limp.end.position - limp.upper.position;
            float angle = Vector3.Angle(a, b);
            // t is 0 at minAngle and 1 at maxAngle, clamped. With the defaults, a 22.5-degree bend
            // gives 0.5: a nearly straight limb follows the hinge axis re-aimed at the target, and
            // a bend of 30 or more follows the current bend plane.
            float t = Mathf.InverseLerp(minAngle, maxAngle, angle);

            Vector3 direction1 = Vector3.Cross(b.normalized, a.normalized).normalized * axisSign;

            Vector3 direction2 = UnityEngine.Quaternion.FromToRotation(d, c) * limp.Axis() ;// Retarget local joint axis from original destination into target direction
            // Reflecting off the plane with normal direction2 flips direction1's component along
            // it. Otherwise two opposed directions could cancel to near zero in the lerp.
            if (Vector3.Dot(direction1, direction2) < 0.0f)
            {
                direction1 = Vector3.Reflect(direction1, direction2);
            }

            Vector3 dir = Vector3.Lerp(direction2, direction1, t).normalized;

            Vector3 perpAxis = Vector3.Cross(d, dir)* -axisSign;
            if (worldspace)
            {
                return (limp.upper.position + perpAxis);
            }
            return perpAxis;
        }




		/// <summary>
		/// Core two-bone solve. It finds the triangle angle at the upper joint for the target
		/// distance and picks a bend plane. It places the middle joint one upper-bone length from
		/// upper at that angle off the target line, then aims upper at the middle joint and lower
		/// at the target. The end rotation is captured first because rotating its ancestors changes
		/// it.
		/// </summary>
		public static void RePose(Limp limp, Vector3 targetposition, Vector3 kneetargetPosition,bool autoKnee = true, bool keepEndOrientation = true)
        {
            if (float.IsNaN(targetposition.x))
            {
                return;
            }
            Vector3 seg1 = limp.upper.position - limp.lower.position;
            Vector3 seg2 = limp.lower.position - limp.end.position;
            Vector3 target = targetposition - limp.upper.position;

			var endOrientation = limp.end.rotation;

            float axisSign = (limp.flipAxis) ? -1 : 1;
            Vector3 dir;
            Vector3 seg = limp.end.position - limp.upper.position;
            // Targets within sqrt(0.001), about 0.032 units, of the upper joint are ignored
            // because the direction to them is too short to aim along.
            if (float.IsNaN(target.x) || target.sqrMagnitude < 0.001f)
            {
                return;
            }




            float angle = Vector3.Angle(seg1, seg2);
            // Same blend as AutoEstimateKneeTargetPosition with fixed limits: below 15 degrees of
            // bend the re-aimed hinge axis sets the plane, above 30 the current bend plane does.
            float t = Mathf.InverseLerp(15f, 30f, angle);
            Vector3 direction1 = Vector3.Cross(seg2.normalized, seg1.normalized).normalized * axisSign;
            Vector3 direction2 = UnityEngine.Quaternion.FromToRotation(seg, target) * limp.Axis() ;
            // Sides are target distance, upper bone and lower bone, so ABC.z is the angle at the
            // upper joint between the target line and the upper bone. Bones 3 and 4 with the
            // target 5 away give about 53.13 degrees. An out-of-reach target gives z=0, a straight
            // limb.
            Vector3 ABC =  TrianglesFromLengths( target.magnitude , seg1.magnitude ,  seg2.magnitude );
            

            if (Vector3.Dot( direction1 , direction2) < 0.0f)
            {
                direction1 = Vector3.Reflect(direction1, direction2);
            }
			

            dir = Vector3.Lerp(direction2, direction1, t).normalized;

            



            Vector3 perpAxis = Vector3.Cross(target, dir);

            // Makes target unit length and perpAxis unit and perpendicular to it, giving
            // LookRotation a clean frame.
            Vector3.OrthoNormalize(ref target, ref perpAxis);     // ORTHNORMALIZE


			// The knee target's offset from upper replaces the computed axis and only serves as
			// LookRotation's up hint. dir, still from the automatic blend, keeps setting the
			// bones' roll below.
			if(!autoKnee)
			{
				perpAxis = kneetargetPosition - limp.upper.position;
			}



            // The frame looks along the target with perpAxis as up and pitches by ABC.z about its
            // local x, with the sign flipped by flipAxis. It then sends the upper bone's length
            // forward, giving where the middle joint must go.
            Vector3 newposition = (Quaternion.LookRotation(target, perpAxis) * Quaternion.Euler(ABC.z * axisSign, 0, 0)) * new Vector3(0, 0, seg1.magnitude);
            Vector3 jointPosition = limp.upper.position + newposition;


            // Fixed correction applied after each LookRotation to map its z-forward, y-up frame
            // onto the bones' local axes. Changing it re-orients every posed upper and lower bone.
            float quatcorrectangle = 90;
            Quaternion quatcorrect = Quaternion.Euler(quatcorrectangle, 0, 180);

            // When the middle joint would sit on the target, LookRotation would get an almost zero
            // direction, so both bone rotations are left unchanged.
            if ((targetposition - jointPosition).sqrMagnitude > 0.001f)
            {
                limp.upper.rotation = Quaternion.LookRotation(jointPosition - limp.upper.position, dir) * quatcorrect;
                limp.lower.rotation = Quaternion.LookRotation(targetposition - jointPosition, dir)* quatcorrect;
            }

			if(keepEndOrientation)
				limp.end.rotation = endOrientation;
        }



	}

	/// <summary>
	/// Whole-body rig of pelvis, head, spine chain and four Limps, filled by SetupFromHumanoid.
	/// Goal transforms for hips, hands and feet are written by SetTargets from the current pose and
	/// read by PoseIt and DrawGizmo.
	/// </summary>
	[System.Serializable]
	public class IKbody
	{
        public Shoulder LeftShoulder;
        public Shoulder RightShoulder;

        public Limp LeftArm;
		public Limp RightArm;
		public Limp LeftLeg;
		public Limp RightLeg;
		public Vector3 torsoCOGoffset;
		/// <summary>
		/// The torso centre is the plain average of the Spine positions, kept as an offset from the
		/// pelvis. For example, spine heights 1.0, 1.2, 1.4 and 1.6 over a pelvis at 1.0 give an
		/// offset of 0.3 up.
		/// </summary>
		private void UpdateCOG()
        {
			Vector3 SpineMiddle = Vector3.zero;
			for (int i = 0; i < Spine.Length; i++)
			{
				SpineMiddle +=Spine[i].position;
			}
			SpineMiddle /= Spine.Length;
			torsoCOGoffset = SpineMiddle - Pelvis.position;
		}

		/// <summary>
		/// The offset is recomputed before each get and set, so assigning Torso moves the pelvis
		/// until pelvis plus the current offset equals value.
		/// </summary>
		public Vector3 Torso
        {
			get
            {
				UpdateCOG();                  
				return Pelvis.position + torsoCOGoffset;
			}
			set
            {
				UpdateCOG();
				Pelvis.position = value - torsoCOGoffset;
			}
        }


		public Transform Pelvis;
		public Transform Head;
		public Transform[] Spine;

		// goals
		private Transform LeftHand;
		private Transform RightHand;
		private Transform LeftFoot;
		private Transform RightFoot;

		/// <summary>
		/// Snaps the pelvis to HipTarget, then poses each limb toward its goal's position only; end
		/// bones keep their rotation.
		/// </summary>
		public void PoseIt()
		{
			Pelvis.position = HipTarget.position; //moves the pelvis to the targets position, we do not care about the rotation
			LeftArm.Pose(LeftHand,false);//this command transforms LeftHand transform component into a Pose instruction
			RightArm.Pose(RightHand, false);
			LeftLeg.Pose(LeftFoot, false);
			RightLeg.Pose(RightFoot, false);

		}
		private Transform HipTarget;
		private Transform FaceTarget;
		
		

		/// <summary>
		/// Copies the current pelvis and end positions into the goal transforms, so a later PoseIt
		/// returns the body to this pose.
		/// </summary>
		public void SetTargets()
		{
			HipTarget.position = Pelvis.position;
			LeftHand.position = LeftArm.end.position;
			RightHand.position = RightArm.end.position;
			LeftFoot.position = LeftLeg.end.position;
			RightFoot.position = RightLeg.end.position;
		}

		/// <summary>
		/// Lines run from the hip goal to each hand and foot goal. Gizmos calls only draw when made
		/// from a Unity gizmo callback.
		/// </summary>
		public void DrawGizmo()
		{
			Gizmos.DrawLine(HipTarget.position, LeftHand.position);
			Gizmos.DrawLine(HipTarget.position, RightHand.position);
			Gizmos.DrawLine(HipTarget.position, LeftFoot.position);
			Gizmos.DrawLine(HipTarget.position, RightFoot.position);

		}

		public IKbody(Animator animator)
        {
			SetupFromHumanoid(animator);
		}
        /// <summary>
        /// Does nothing for non-humanoid animators. Every limb gets hinge axis (0,0,-1) in its
        /// lower bone's space. flipAxis is set only for the left arm and right leg, so each arm
        /// resolves its bend side opposite its twin, and likewise each leg. Spine[0] is the hips,
        /// the same transform as Pelvis.
        /// </summary>
        public void SetupFromHumanoid(Animator animator)
        {
            if (animator.isHuman)
            {
				Vector3 defaulthingeaxis = new Vector3(0, 0, -1);
				Pelvis = animator.GetBoneTransform(HumanBodyBones.Hips);
				Head = animator.GetBoneTransform(HumanBodyBones.Head);

				Spine = new Transform[4];
				Spine[0] = animator.GetBoneTransform(HumanBodyBones.Hips);
				Spine[1] = animator.GetBoneTransform(HumanBodyBones.Spine);
				Spine[2] = animator.GetBoneTransform(HumanBodyBones.Chest);
				Spine[3] = animator.GetBoneTransform(HumanBodyBones.Neck);

				LeftArm = new Limp
				(
					animator.GetBoneTransform(HumanBodyBones.LeftUpperArm), animator.GetBoneTransform(HumanBodyBones.LeftLowerArm), animator.GetBoneTransform(HumanBodyBones.LeftHand), defaulthingeaxis, true
				);

				RightArm = new Limp
				(
					animator.GetBoneTransform(HumanBodyBones.RightUpperArm), animator.GetBoneTransform(HumanBodyBones.RightLowerArm), animator.GetBoneTransform(HumanBodyBones.RightHand), defaulthingeaxis, false
				);

				LeftLeg = new Limp
				(
					animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg), animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg), animator.GetBoneTransform(HumanBodyBones.LeftFoot), defaulthingeaxis, false
				);

				RightLeg = new Limp
				(
					animator.GetBoneTransform(HumanBodyBones.RightUpperLeg), animator.GetBoneTransform(HumanBodyBones.RightLowerLeg), animator.GetBoneTransform(HumanBodyBones.RightFoot), defaulthingeaxis, true
				);
			}		
		}

	}

  
	[System.Serializable]
	public struct Limp
	{
		public Transform upper;
		public Transform lower;
		public Transform end;

		public Vector3 defaultaxis;
		public bool flipAxis;

		/// <summary>
		/// Hinge axis in world space: defaultaxis carried through lower's transform, rotation and
		/// scale included, then normalized.
		/// </summary>
		public Vector3 Axis()
        {	
			return lower.TransformVector( defaultaxis).normalized;
		}


		public Limp(Transform _upper , Transform _lower , Transform _end, Vector3 _hingeaxis, bool _flipped)
        {
			upper = _upper;
			lower = _lower;
			end = _end;
			defaultaxis = _hingeaxis;
			flipAxis = _flipped;
        }
	}

	/// <summary>
	/// Shoulder bone plus a cached rotation; Init stores the bone's local rotation as it is at the
	/// time of the call.
	/// </summary>
	[System.Serializable]
	public struct Shoulder
    {
		public Transform bone;
		public Quaternion initialRotation;
		public float maximumangle;

		public void Init()
        {
			initialRotation = bone.localRotation;
		}
    }
}
