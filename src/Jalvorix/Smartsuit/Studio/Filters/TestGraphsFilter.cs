/*
 * Test filter that draws two random sine waves as graphs. A live actor gets five-second resizable
 * windows, and any other actor gets full-clip graphs. On frame 0 each wave receives a random
 * amplitude and angular frequency between 5 and 15, and every frame writes height * sin(phase *
 * time).
 */
using System;
using Studio.Scripts.Graphs.GraphShared;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    using JetBrains.Annotations;
    using Jalvorix.Smartsuit.Studio;
    using UnityEngine;

    [Serializable]
    public class TestGraphsFilter : Filter
    {
        [FilterParam(SupportsLive = true)] [UsedImplicitly]
        public bool testBool = false;

        float[] height;
        float[] phase;

        protected override void Start()
        {
            if (FilteredActor.Actor.isLive)
            {
                Graphs.Add(new GraphWrapperResizableWindow("Line 1", 5.0f, Colors.Green));
                Graphs.Add(new GraphWrapperResizableWindow("Line 2", 5.0f, Colors.Orange));
            }
            else
            {
                Graphs.Add(new GraphWrapper("Line 1", TotalFrames, Colors.Green, Duration, false));
                Graphs.Add(new GraphWrapper("Line 2", TotalFrames, Colors.Orange, Duration, false));
            }

            height = new float[2];
            phase = new float[2];
        }

        /// <summary>
        /// Has no setter and no initializer, so it is always false.
        /// </summary>
        public override bool IsPreprocessable { get;  }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            for (int i = 0; i < height.Length; i++)
            {
                if (currentFrame == 0)
                {
                    height[i] = UnityEngine.Random.Range(5.0f, 15.0f);
                    phase[i] = UnityEngine.Random.Range(5.0f, 15.0f);
                }

                // Graphs.Data[i] is the i-th graph added in Start, so Start must run before the
                // first frame. With height 10 and phase 6 at time 0.5, the value is 10 * sin(3),
                // about 1.41.
                Graphs.Data[i].SetValue(currentFrame, height[i]*Mathf.Sin(phase[i]*time),time);
            }
        }
    }
}
