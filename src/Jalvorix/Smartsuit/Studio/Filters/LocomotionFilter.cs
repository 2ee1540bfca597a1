/*
 * Shared base for locomotion filters that follow a VR tracker assigned to the actor. UpdateTracker
 * finds that tracker and copies its pose and tracking state into protected fields. AlignToWorld
 * then builds up a yaw correction, vp_world, from the tracker heading against the chest, and can
 * apply it to a root transform. A T-pose frame resets that correction and its sample count.
 */
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public  class LocomotionFilter:Filter
	{ 
		/// <summary>
		/// Point in chest-local space, used as the place where the tracker sits on the body.
		/// </summary>
		protected static Vector3 Chestoffset = new Vector3(0,-0.22f,-0.09f);
		protected bool IsVPTrackerAttached;
		protected int vp_world_samplecound;
		protected float VpTrackingResultCooldown; 
		protected Vector3 VPTrackerCurrentPosition;
		protected Quaternion VPTrackerCurrentQuaternion;
		protected bool VPTrackingOk;
		
		protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame) {
			base.OnTPoseFrame(tPoseFrame);
			vp_world = Quaternion.identity;
			vp_world_samplecound = 0;
		}

		protected int _tracker = -1;
		protected int Tracker => Mathf.Clamp(_tracker, 0, 16);
		
		protected Transform Chest => FilteredActor.Actor.Bone(HumanBodyBones.Chest);


		protected Vector3 TrackerBodyPosition => Chest.TransformPoint(Chestoffset);
		protected Vector3 VPbonePosition => VPTrackerCurrentPosition+VPTrackerCurrentQuaternion*new Vector3(0,-Chest.lossyScale.y*Chestoffset.y,Chest.lossyScale.z*Chestoffset.z);
		protected Quaternion VPboneRotation => VPTrackerCurrentQuaternion;
			
		  protected Quaternion vp_world = Quaternion.identity;
		/// <summary>
		/// Takes the first of 16 slots whose connection id equals the actor's hub id; if VR input
		/// is not ready or no slot matches, the tracker counts as detached.
		/// </summary>
		protected void UpdateTracker() {
			
			if (VRInput.Ready) {
				var trackers = VRControllers;
               
				for (int i = 0; i < 16; i++) {
					if (trackers.trackers[i].connectionId == FilteredActor.Actor.HubID) {
						_tracker = i;
						IsVPTrackerAttached = true;
                        
						VPTrackerCurrentPosition = trackers.trackers[i].position;
						VPTrackerCurrentQuaternion = trackers.trackers[i].rotation;
						var tracking = trackers.trackers[Tracker].trackingResult == Valve.VR.ETrackingResult.Running_OK;
						if (tracking== false) {
							// Any failed result resets the cooldown to 1, and each OK call removes
							// 0.102, so tracking reads OK again only after ten consecutive OK
							// updates.
							VpTrackingResultCooldown = 1f;
						} else {
							VpTrackingResultCooldown = Mathf.Clamp01(VpTrackingResultCooldown - 102 / 1000f);
						}
						VPTrackingOk = tracking && VpTrackingResultCooldown <= 0;
						return;
					}
				}
			}

			_tracker = -1;
			IsVPTrackerAttached  = false;
		}
		
		/// <summary>
		/// The correction is updated only when the tracker's back axis is mostly horizontal and its
		/// negative up axis points upward. It is the signed yaw from chest forward to that back
		/// axis, flattened onto the ground plane.
		/// </summary>
		protected void AlignToWorld(Vector3 position, Quaternion  TrackerRotation , Transform root=null) {
			if (!IsVPTrackerAttached) return;
			var ch =  Chest.forward;
			var bb = TrackerRotation *-Vector3.forward;
			var up = TrackerRotation*-Vector3.up;
			if (Mathf.Abs(bb.y) < 0.7f && up.y>0.7f) {
				   var a = new Vector3(ch.x,0,ch.z).normalized;
				   var b = new Vector3(bb.x,0,bb.z).normalized;
					   
				   float angle = Vector3.SignedAngle(a, b, Vector3.up) ;
				   
					
				   var nvpworld = Quaternion.AngleAxis(angle, Vector3.up);
				  
				   // Blend weight 0.01*max(1,100-count): 1 at sample count 0, 0.5 at count 50,
				   // 0.01 from count 99 on, then scaled by up.y.
				   var pp = 0.01f * Mathf.Max(1, 100 - vp_world_samplecound);
				   vp_world = Quaternion.Lerp(vp_world, nvpworld , pp  *up.y);
				   vp_world_samplecound++;
            }
			if (root != null) root.rotation = vp_world * root.rotation ;
		}
	}
		
	
}
