/*
 * Drives a joint-offset effect from a weight curve and supplies fixed timeline data for two rows.
 * While preprocessing, AfterFrame writes a square wave of weights that alternates between 1 and 0
 * every 0.025 of normalized time, keeping its phase in nextStep and val from frame to frame.
 * Outside preprocessing, it reads the weight at the current time and moves the hips toward the
 * spot that would put the named joint at pos.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class BicycleFilter : Filter
    {
        [FilterParam(Title = "position")]
        public Vector3 pos;

        public Quaternion quat;

        private float nextStep = 0;
        
        private float val = 0;
        [FilterParam(Title = "Joint name")]
        public string jointName = "JalvorixGuy_Hips";

        [FilterParam(Title = "EditorString", EditorOnly = true)]
        public string editorString = "hello";

        private float preproessStep = 0.025f;

        private Transform target;

        /// <summary>
        /// Unity scales alpha as well, so row 0 is (0, 0.5, 0, 0.5) and every other row is (0, 0,
        /// 0.5, 0.5).
        /// </summary>
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            switch (index)
            {
                case 0:
                    return Color.green * 0.5f;
                case 1: default:
                    return Color.blue * 0.5f;
            }
        }

        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            switch (index)
            {
                case 0: 
                    // Row 0 repeats every 0.4 of the column range and spans 0.25 to 0.75; at
                    // relativeColumn 0.1 the sine is 1, giving 0.75.
                    return 0.5f + 0.25f * Mathf.Sin(relativeColumn * 10f*Mathf.PI/2f);
                case 1:
                default:
                    // Other rows repeat every 0.2 and span 0.2 to 0.8; at relativeColumn 0.05 the
                    // height is 0.8.
                    return 0.5f + 0.30f * Mathf.Sin(relativeColumn * 20f*Mathf.PI/2f);
            }
        }

        public override bool UseFilling()
        {
            return true;
        }
        public override int CurveCount => 2;

        [FilterFunc(Title = "EditorFunc", EditorOnly = true)]
        public void EditorFunc()
        {
            
        }

        public override Color GetCurveColor(int i)
        {
            switch (i)
            {
                case 0:    
                    return Color.cyan;
                case 1: default:
                    return Color.green;
            }
        }

        public override string GetCurveName(int i)
        {
            switch (i)
            {
                case 0:    
                    return "Left foot";
                case 1: default:
                    return "Right foot";
            }
        }

        public override bool UseWholeKeys => true;

        public override bool IsPreprocessable => true;

        private void RawPlayback_OnFinishLoop()
        {
            RawPlayback.PlaybackSpeedS = 1;
            // Unsubscribing inside the handler makes the speed reset run once per subscription.
            RawPlayback.OnFinishLoop -= RawPlayback_OnFinishLoop;
        }

        [FilterFunc(Title = "Test Func")]
        public void TestFunc()
        {
            Debug.Log("TestFunc called");
        }


        protected override void Start()
        {
            MarkDirty();
            Debug.LogError("Bicycle Filter executes Start");

        }

        protected override void BeforeFrame(float normalizedTime, int currentFrame)
        {
        }

        public override void OnStartLoop()
        {
        }

        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            // The joint lookup searches the whole actor and is cached; it is repeated only while
            // the Transform is missing or destroyed.
            if (!target)
            {
                target = DimensionHelper.FindDeepChild(FilteredActor.Actor.transform, jointName);
            }

            if (Preprocessing)
            {
                // A new pass at time zero clears all keys and restarts the steps before the square
                // wave is written again.
                if (normalizedTime == 0.0f) { ClearKeys(0f, 0f); nextStep = 0; }
                // Keys land at 0, 0.025, 0.05 and so on, and val toggles each time, so one full
                // period is 0.05. val is not reset at time zero, so a new pass starts with the
                // opposite of the last value written.
                if (!(NormalizedTime >= nextStep)) return;
                if (val == 1) val = 0;
                else val = 1;
                Weight(NormalizedTime, val);
                nextStep += preproessStep;
                NotifyChange();
            }
            else
            {
                var weight = Weight(NormalizedTime);

                // This is the offset of the target joint from pos; with the default jointName, the
                // target is the hips themselves.
                var posDiff = target.transform.position - pos;

                // The hips are looked up again on every frame here, unlike the cached target.
                var hipsTransform = DimensionHelper.FindDeepChild(FilteredActor.Actor.transform, "JalvorixGuy_Hips");
                var newPos = hipsTransform.transform.position - posDiff;

                // Weight 0 leaves the hips in place and weight 1 shifts them by the full offset.
                // With the hips as target at (1,0,0), pos at the origin and weight 0.5, the hips
                // end at (0.5,0,0).
                hipsTransform.transform.position = Vector3.Lerp(hipsTransform.transform.position, newPos, weight);

            }

        }

    }
}
