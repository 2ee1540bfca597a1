/*
 * Fixed-size graph whose value and timestamp arrays are allocated once in the constructor; that
 * size is TotalSamples, and the base class reads the arrays for lookup and drawing.
 */
using System.Collections.Generic;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [System.Serializable]
    public class GraphWrapper : GraphWrapperAbstract
    {
        private float totalTime;

        private float[] values;
        private float[] timestamps;

        protected override IList<float> Values => values;
        protected override IList<float> Timestamps => timestamps;

        public GraphWrapper(string id, int size, Color color, float totalTime, bool useFilling = false) : base(id, color, useFilling)
        {
            this.totalTime = totalTime;
            this.values = new float[size];
            timestamps = new float[size];
        }

        /// <summary>
        /// The index must be below the constructor's size, or the array write throws. Bumping
        /// refreshId makes the base class recompute its cached range.
        /// </summary>
        public override void SetValue(int index, float value, float time)
        {
            values[index] = value;
            timestamps[index] = time;
            refreshId++;
        }

        public override float TotalTime => totalTime;

    }

}
