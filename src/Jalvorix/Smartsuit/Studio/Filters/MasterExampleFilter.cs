/*
 * Keeps planted feet from sliding by moving the hips. Each frame it measures how far each foot
 * moved since the previous frame. When the contact curve of the filter at LeftIndex or RightIndex
 * is above 0.5, it shifts the hips back by that movement, weighted by this filter's own curve.
 * Frames with neither foot planted reuse the previous frame's hips shift, so the correction
 * carries over. Stored foot positions and the shift are reset whenever normalized time is 0.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class MasterExampleFilter : Filter
    {
        private Vector3 leftPosition = Vector3.zero;
        private Vector3 rightPosition = Vector3.zero;
        private Vector3 hipsOffset = Vector3.zero;
	
        [FilterParam(Title = "Left index")]
        public int LeftIndex;
	
        [FilterParam(Title = "Right index")]
        public int RightIndex;

        [FilterParam(Title = "Multiplier")]
        public float multiplier;
 
        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            if (!FilteredActor)
            {
                return;
            }

            if (normalizedTime == 0)
            {
                leftPosition = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position;
                rightPosition = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position;
                hipsOffset = Vector3.zero;
            }

            // Hips position before any correction; the shift applied this frame is measured from
            // it at the end.
            Vector3 originalHipsPosition = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position;
            var rootPositioningWeight = Weight(NormalizedTime, 0);
            
            //Index of the parameter
            var leftWeight = FilterAt(LeftIndex).Weight(NormalizedTime, 0);
            var rightWeight = FilterAt(RightIndex).Weight(NormalizedTime, 0);
            
            var leftOffset = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position - leftPosition;
            var rightOffset = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position - rightPosition;
            
            // Left contact wins when both curves are above 0.5. Example: the left foot moved 0.02
            // forward and the root weight is 0.5, so the hips move 0.01 back.
            if (leftWeight > 0.5f)
            {
                //Control parameter - have to be between 0 and 1.
                FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position = 
                    Vector3.Lerp(FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position, FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).position - leftOffset , rootPositioningWeight);
                
            }else if (rightWeight > 0.5f)
            {
                FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position =  
                    Vector3.Lerp(FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position, FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).position - rightOffset, rootPositioningWeight);
            }
            else
            {
                // No planted foot: the previous frame's total shift is applied again, so
                // hipsOffset comes out unchanged after this frame.
                FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position += hipsOffset;
            }
            
            // Stored after the hips moved, so next frame's foot offsets are measured from the
            // corrected pose.
            leftPosition = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.LeftFoot).position;
            rightPosition = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.RightFoot).position;

            hipsOffset = FilteredActor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Hips).transform.position - originalHipsPosition;


        }
    }
}
