/*
 * Builds a blank curve for every pose slot and loads every clip under Resources/Animations, then
 * allocates one new empty AnimationClip for each loaded clip.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Jalvorix.MotionLibrary
{
    internal class GetAnimationsFromResourcesControllerAdvanced : Controller
    {
        private float startTime;
        private string[] muscleName;
        private AnimationCurve[] curveArray;
        private int goalCount;
        private int goalStart;
        private int muscleCount;
        private int muscleStart;
        private HumanPoseHandler handler;
        private HumanPose pose;

        [ControllerHandler]
        public void Handler()
        {
            muscleName = HumanTrait.MuscleName;
            goalCount = 4;
            goalStart = 7;
            // With goalStart 7 and goalCount 4, this is 7 + 4 * 7 = 35, so the muscle curves start
            // at index 35.
            muscleStart = goalStart + goalCount * 7;
            muscleCount = muscleName.Length;


            // Prepare curves
            int curveCount = muscleStart + muscleCount;

            // Sized to the 35 leading slots plus one slot for each humanoid muscle name from
            // HumanTrait.
            curveArray = new AnimationCurve[curveCount];
            for (int i = 0; i < curveCount; i++)
            {
                curveArray[i] = new AnimationCurve();
            }

            AnimationClip[] testClips = Resources.LoadAll<AnimationClip>("Animations"); // load all animation clips from Resources/Animations
            AnimationClip[] clips = new AnimationClip[testClips.Length];
            for (int i = 0; i < testClips.Length; i++)
            {
                // These are new empty clips; the data of the loaded clips is not put into them.
                clips[i] = new AnimationClip();
            }
        }
    }
}
