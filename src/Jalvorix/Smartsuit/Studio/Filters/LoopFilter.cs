/*
 * Turns a span of a recorded take into a repeating loop for the actor. A preprocessing pass stores
 * three things for every frame: the centre of mass, its offset and the world rotations of 23
 * bones. After that, each played frame is rebuilt from those caches instead of from the live pose.
 * The active loop region supplies the frame range and options through SetRegion. PoseFrame wraps
 * the frame into that range, blends the seam with the frame one loop length away, and moves the
 * hips along a path built from summed centre-of-mass steps. While a loop region is being dragged,
 * DrawGizmoFrame draws both seam poses and their feet instead.
 */
using System;
using UnityEngine;
using Jalvorix.Smartsuit;
using NorreNix;


namespace Jalvorix.Smartsuit.Studio.Filters

{
	[Serializable]
	public class LoopFilter : Filter, IRegionChangeListener, IRegionChangeBeginListener, IRegionChangeEndListener, IRegionLooperFilter
	{
    
		/// <summary>
		/// Supplies the calibration whose centre of mass and offset are sampled into the caches
		/// during preprocessing.
		/// </summary>
		[InjectFilter]
		private ICalibrationProvider _calibrationProvider;

		[FilterParam(Title = "Start")]
		public int StartFrame = 0;

		[FilterParam(Title = "End")]
		public int EndFrame = 10;
		
		[FilterParam(Title = "Blend Before")]
		public int BlendBefore = 10;
		
		[FilterParam(Title = "Blend After")]
		public int BlendAfter = 10;
		
		[FilterParam(Title = "Hold Position")]
		public bool HoldPosition = false;

		[FilterParam(Title = "Maintain level")]
		public bool MaintainLevel = true;

		[FilterParam(Title = "Play from Time Zero")]
		public bool PlayFromTimeZero = false;
		
		[FilterParam(Title = "Start from Zero Position")]
		public bool PlayFromPositionZero = false;

		[FilterParam(Title = "Snap Translation")]
		public bool MakeStraightWalk = false;

		[FilterParam(Title = "Do")]
		public bool Do = true;
		
		[FilterParam(Title = "Loop in timeline")]
		public bool LoopInTimeLine = true;
			
		[FilterParam(Title = "Close Loop")]
		public bool CloseLoop = true;

    	/// <summary>
    	/// Per-frame caches sized to TotalFrames and filled in AfterFrame while preprocessing;
    	/// boneCache is indexed [frame, bone] in the order the bones array is built.
    	/// </summary>
    	private Vector3[] cogCache;
		private Quaternion[,] boneCache;
		private Vector3[] offsetCache;
		/// <summary>
		/// Index 0 is the hips, whose position every posing method overwrites; feet and toes sit at
		/// 11 to 14, which DrawGizmoFrame relies on.
		/// </summary>
		private Transform[] bones;
		
		private bool process = false;

		/// <summary>
		/// Set only when preprocessing ends and cleared when it starts, so AfterFrame poses nothing
		/// from half-filled caches.
		/// </summary>
		private bool _processed = false;
		/// <summary>
		/// Yaw in degrees written by Path and read by PoseFrame right after it; with HoldPosition,
		/// Path is skipped and the last value stays.
		/// </summary>
		private float RotateWorld = 0f;
		
		private float zoomStart;
		private float zoomEnd;

		//is it's in editing mode where only 2 frames are visualised; for performance
		private bool editing = false;

		/// <summary>
		/// Region times are scaled by 100 and floored, so a StartTime of 1.234 gives frame 123 and
		/// a loop offset of 0.1 gives 10 blend frames.
		/// </summary>
		private void SetRegion(RecRegion region)
		{
			StartFrame = Mathf.FloorToInt(region.StartTime*100);
			EndFrame = Mathf.FloorToInt(region.EndTime*100);
			BlendAfter = Mathf.FloorToInt(region.loopOffsetEnd*100);
			BlendBefore = Mathf.FloorToInt(region.loopOffsetStart*100);
			MakeStraightWalk = region.loopSnapToAxis;
			PlayFromPositionZero = region.loopStartFromZeroPosition;
			CloseLoop = region.loopClosed;
			Do = region.loop;
		}

		public override void StartPreprocessing()
		{
			// The size of 23 matches the assignments below; the direct parents of Chest and Neck
			// are stored too, whatever joints they are.
			bones = new Transform[23];

			int bonesIndex = 0;
			
			//root or center
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			
			// spine and head
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Spine);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Chest).parent;
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Chest);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Neck).parent;
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Neck);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.Head);
			
			// legs
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperLeg);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightUpperLeg);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg);
			
			// feet
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftToes);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightToes);

			// arms
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftShoulder);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightShoulder);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperArm);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightUpperArm);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerArm);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightLowerArm);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.LeftHand);
			bones[bonesIndex++] = FilteredActor.Actor.Bone(HumanBodyBones.RightHand);

			for(int b = 1; b < bones.Length; b++){
				Debug.Log(bones[b].name);
			}

			
			//alloc the cache arrays
			cogCache = new Vector3[TotalFrames];
			offsetCache = new Vector3[TotalFrames];
			boneCache = new Quaternion[TotalFrames, bones.Length];

			_processed = false;

			base.StartPreprocessing();
		}

		public override void EndProprocessing()
		{
			base.EndProprocessing();
			_processed = true;
		}

		// debug render current frame
		private void DrawCurrent(Color color)
		{
			// Starts at 1 because each bone is drawn as a line from its parent; the hips get no
			// line or ray.
			for (int b = 1; b < bones.Length; b++)
			{
				//line
				Debug.DrawLine(bones[b].parent.position, bones[b].position, color);
				Debug.DrawRay(bones[b].position, bones[b].rotation * Vector3.forward * 0.05f, color);
			}
		}

		private void DrawFrame(int frame, Vector3 position, Color color)
		{
			//set and show
			SetFrame(frame);
			SetFramePosition(frame);
			DrawCurrent(color);
		}
	
		private void DrawGizmoFrame(int aframe) {
			// Middle decides which side the counterpart lies on: with Start 100 and End 200,
			// current frame 180 pairs with 80 and frame 120 with 220, both passed through clamp.
			int Middle = Mathf.FloorToInt((StartFrame + EndFrame)/2);
			int Length = EndFrame - StartFrame;
			int b_frame = CurrentFrame > Middle ? (CurrentFrame - Length) : (CurrentFrame + Length);
			int a_frame = aframe;
			Vector3 f_c_a = cogCache[clamp(a_frame)];
			Vector3 f_o_a = offsetCache[clamp(b_frame)];

			// Ghost pose: the counterpart frame's rotations, with the hips placed from aframe's
			// centre of mass so both poses share a spot; its foot marks are taken before the ghost
			// mesh is snapshotted.
			SetFrame(clamp(b_frame));
			Quaternion cameraOrientation_face =  Quaternion.LookRotation(Vector3.up);
			bones[0].position = f_c_a - f_o_a;


			//left feets
			Vector3 p11 = (bones[11].position + bones[13].position)/2;
			p11.y = 0.01f;
			//right foots
			Vector3 p12 = (bones[12].position + bones[14].position)/2;
			p12.y = 0.01f;
			//draw ghost
			GizmoMeshDrawer.SnapShotMesh(FilteredActor.Actor.GetComponentInChildren<SkinnedMeshRenderer>(), Colors.Green);
		
			// Switches to the real frame; the ghost snapshot already taken keeps the counterpart
			// pose.
			SetFrame(aframe);
			
			bones[0].position = f_c_a - offsetCache[a_frame];
			
			//left feets
			Vector3 p1 = (bones[11].position + bones[13].position)/2;
			p1.y = 0.01f;
			//right foots
			Vector3 p2 = (bones[12].position + bones[14].position)/2;
			p2.y = 0.01f;

			// Ground distance between matching foot marks, scaled so that 0.2 units or more reads
			// as 1 (full red) and 0.1 gives 0.5.
			float dist_left = Mathf.Clamp01(Vector3.Distance(p11, p1) * 5f);
			float dist_right = Mathf.Clamp01(Vector3.Distance(p12, p2) * 5f);

			
			// The product turns the ghost red only when both feet are off; one matching foot keeps
			// it green.
			Color col_shadow = Colors.Alpha(Color.Lerp(Colors.Green,Colors.Red, dist_left * dist_right),0.4f);
			
			//draw dots
			GizmoDrawer.DrawGizmo("LoopHandleLeftFootCopy", p11, cameraOrientation_face, Vector3.one * 0.4f, col_shadow,  GizmoDrawer.Shape.diamond, true);
			GizmoDrawer.DrawGizmo("LoopHandleRightFootCopy", p12, cameraOrientation_face, Vector3.one * 0.4f, col_shadow,  GizmoDrawer.Shape.diamond, true);

			//Draw ghost
			GizmoMeshDrawer.SetColor(col_shadow);
		
			//draw dots
			GizmoDrawer.DrawGizmo("LoopHandleLeftFoot", p1, cameraOrientation_face, Vector3.one * 0.35f, Color.Lerp(Colors.Green,Colors.Red, dist_left),  GizmoDrawer.Shape.circle, true);
			GizmoDrawer.DrawGizmo("LoopHandleRightFoot", p2, cameraOrientation_face, Vector3.one * 0.35f, Color.Lerp(Colors.Green,Colors.Red, dist_right),  GizmoDrawer.Shape.circle, true);
			
		}

		public override bool IsPreprocessable {
			get
			{
				return true;
			}
		}

		/// <summary>
		/// t can be the sum of two seam weights, and Quaternion.Lerp and Vector3.Lerp clamp it to
		/// 0..1. Without HoldPosition the position comes from frameA alone, and PoseFrame
		/// overwrites the hips position afterwards anyway.
		/// </summary>
		public void LerpFrame(int frameA, int frameB, float t) {
			for (int b = 0; b < bones.Length; b++) {
				bones[b].rotation = Quaternion.Lerp(boneCache[frameA, b], boneCache[frameB, b], t);
			}

			Vector3 c = Vector3.Lerp(cogCache[frameA], cogCache[frameB], t);
			Vector3 o = Vector3.Lerp(offsetCache[frameA], offsetCache[frameB], t);
			if(HoldPosition) {
				c.x = 0;
				c.z = 0;
				bones[0].position = c - o;
			} else
				SetFramePosition(frameA);
		}

		private void SetFrame(int frame) {
			//set the rotation
			for (int b = 0; b < bones.Length; b++) {
				bones[b].rotation = boneCache[frame, b];
			}
		}
	
		private void SetFramePosition(int frame) {
			Vector3 c = cogCache[frame];
			if(HoldPosition) {
				c.x = 0;
				c.z = 0;
			}
			//set the root
			bones[0].position = c - offsetCache[frame];
		}

		/// <summary>
		/// Keeps any frame index inside the caches: -10 becomes 0, and a frame past the end becomes
		/// the last cached one.
		/// </summary>
		private int clamp(int frame) {
			return Mathf.Clamp(frame, 0, cogCache.Length-1);
		}

	    //calculate the hips offset from standing start point
		private Vector3 Path(int frame, int loops, bool setRotationToo=false) {
	
			// Walks one loop length summing per-frame centre-of-mass steps, each blended with the
			// step one loop away using the same seam weights as PoseFrame, so Sum is the travel of
			// one seamless cycle.
			int Length = EndFrame - StartFrame;
	
			Vector3 Sum = new Vector3(0,0,0);
			Vector3 y_push = new Vector3(0,0,0);

			// Stops at Length-2, so for the last frame of the range y_push stays zero.
			for(int f = 0; f < Length-1; f++) {
				int f1 = StartFrame + f;


				int Middle = Mathf.FloorToInt((StartFrame + EndFrame)/2);
				// f never reaches Length here, so the Repeat leaves f_wrap1 equal to f1.
				int f_wrap1 = Mathf.FloorToInt(Mathf.Repeat(f1-StartFrame, Length)+StartFrame);
				bool Less = f_wrap1 < Middle;
				int f_wrap2 = Mathf.Clamp(f_wrap1 + (Less?Length:-Length), 0, TotalFrames-1);

				// 2-weight lerp
				float start_lerp1 = Mathf.InverseLerp(Mathf.Min(StartFrame + BlendAfter, Middle), StartFrame - BlendBefore, f_wrap1);
				float end_lerp2 = Mathf.InverseLerp(Mathf.Max(Middle, EndFrame - BlendBefore), EndFrame + BlendAfter, f_wrap1);
	

				//loop bit
				Vector3 d1 = cogCache[clamp(f_wrap1+1)] -
				             cogCache[clamp(f_wrap1)];

				Vector3 d2 = cogCache[clamp(f_wrap2+1)] -
				             cogCache[clamp(f_wrap2)];

				// Captures the travel accumulated before the requested frame, which is where the
				// hips are inside the cycle.
				if(f == frame - StartFrame)
					y_push = Sum;




				//path into scene
				Vector3 delta = Vector3.Lerp(   d1,
				                                d2,
				                                start_lerp1 + end_lerp2);

				Sum += delta;
			}
	


		    
			if(MakeStraightWalk) {
				// Wraps the heading to the nearest axis: an angle of 100 gives 10, while one of 80
				// gives 80 and then -10, so the path is turned by at most 45 degrees.
				RotateWorld = Mathf.Repeat(Vector3.SignedAngle(Sum, Vector3.forward, Vector3.up), 90);
				if(RotateWorld > 45)
					RotateWorld -= 90;
			} else RotateWorld = 0;
			
			
	
			//maint the overall level of the spring
			if(MaintainLevel) {
				// Removes vertical drift linearly across the cycle: with Length 100, a frame 50
				// past StartFrame loses half of the cycle's rise.
				y_push.y -= Sum.y * Mathf.InverseLerp(0, Length, frame - StartFrame);
				Sum.y = 0;
			}
	
			//gradient down to zero
			if(CloseLoop) {
				// Subtracts a share of the cycle's horizontal travel that grows with progress
				// through the range; the vertical part is left to y_push.
				Vector3 middleOffset = Sum * Mathf.InverseLerp(0, Length, frame - StartFrame);
				middleOffset.y = 0;
				return Sum + y_push - middleOffset;
			} else {
				// Open loops add one full cycle of travel per completed loop, so the actor keeps
				// moving on.
				return (Sum * loops) + y_push;
			}
		}
		[FilterFunc(Title="Set Walk Straight")]
		public void SetRotationToStraight() {
			// Called only for its effect on RotateWorld, which depends on Sum alone, so the frame
			// and loop arguments do not change the angle.
			Path(0,0, true);
			Debug.Log(RotateWorld);
			NotifyChange();
		}

		private void PoseFrame(int Frame) {
			if(PlayFromTimeZero)
				Frame += StartFrame;
			
			int Length = EndFrame - StartFrame;
			// Wraps the frame into [StartFrame, EndFrame): with Start 100 and End 200, frame 250
			// becomes 150, and FrameB, on the other side of Middle, becomes 50.
			int FrameA = Mathf.CeilToInt(Mathf.Repeat(Frame-StartFrame, Length)+StartFrame);
	
			int Middle = Mathf.FloorToInt((StartFrame + EndFrame)/2);
			bool Less = FrameA < Middle;
			int FrameB = Mathf.Clamp(FrameA + (Less?Length:-Length), 0, TotalFrames-1);

			// With both blends at 10, start_lerp is 0.5 at frame 100 and 0 from 110 on, and
			// finish_lerp is 0 up to 190 and 0.45 at 199. So the first and last frames of the
			// range each lean about halfway toward the frame one loop away.
			float start_lerp = Mathf.InverseLerp(Mathf.Min(StartFrame + BlendAfter, Middle), StartFrame - BlendBefore, FrameA);
			float finish_lerp = Mathf.InverseLerp(Mathf.Max(Middle, EndFrame - BlendBefore), EndFrame + BlendAfter, FrameA);
			//normal
			LerpFrame(	clamp(FrameA),
				clamp(FrameB),
				start_lerp+finish_lerp);

			//set hips
			Vector3 cog_offset =  Vector3.Lerp(offsetCache[FrameA], offsetCache[FrameB], start_lerp+finish_lerp);
		
		
			//case for only the path is being used
			Vector3 center = cogCache[clamp(StartFrame)];
		
			// Zeroing x and z starts the loop at the world origin while keeping the start frame's
			// centre-of-mass height.
			if(PlayFromPositionZero) {
				center.z = 0;
				center.x = 0;
			}

			if(HoldPosition)
				bones[0].position = center - cog_offset;
			else {
				// Completed loops so far: with Start 100 and Length 100, frame 250 gives
				// floor(151/100) = 1.
				int loops = Mathf.FloorToInt((Frame - StartFrame + 1f) / (Length));
				bones[0].position = center + Path(FrameA,loops) - cog_offset;
			}
			if (MakeStraightWalk) {
				// Turns the hips around the loop's start point by RotateWorld.
				bones[0].RotateAround(center,Vector3.up,RotateWorld);
			}
		}

		protected override void AfterFrame(float time, int currentFrame, Frame frame)
		{
			if(Preprocessing) {
				// Preprocessing pass: records the calibrated centre of mass, its offset and every
				// cached bone's rotation at this frame.
				cogCache[clamp(currentFrame)] = _calibrationProvider.Calibration.CenterOfMass();
				offsetCache[clamp(currentFrame)] = _calibrationProvider.Calibration.CenterOfMassOffset();
				for(int b = 0; b < bones.Length; b++){
					boneCache[clamp(currentFrame), b] = bones[b].rotation;
				}
			} else {
			int count = 0;
			int len = 0;
			// Cleared first so that it ends up holding only the chosen region's loop flag.
			Do = false;
			foreach(var reg in Regions){
					// The first region is always applied, then each region starting at or before
					// the current time (0.01 tolerance) overrides it, so the last matching region
					// in enumeration order wins.
					if(len == 0 || time >= reg.StartTime-0.01f) {
						SetRegion(reg);
					}
					if(reg.loop)
						count++;
					len++;
			}
	
			// With no loop regions at all, the pose is left untouched.
			if(count == 0)return;

			if(_processed && Do) {
				if(editing)
					DrawGizmoFrame(currentFrame);
				else
					PoseFrame(currentFrame);
			}
			}
		}

		public void RegionChange(RecRegion region)
		{
			SetRegion(region);
		}

		public void RegionChangeBegin(RecRegion region)
		{
			// Only dragging a loop region switches AfterFrame to the two-pose gizmo view.
			if(region.loop)
				editing = true;
		}

		public void RegionChangeEnd(RecRegion region)
		{
			editing = false;
			// Ends gizmo mode and frees the ghost mesh held by the gizmo mesh drawer.
			GizmoMeshDrawer.Release();
		}
	}
}
