/*
 * Growable graph backed by lists. It pads with zero entries up to the written index and stretches
 * TotalTime to the latest timestamp seen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Studio.Scripts.Graphs.GraphShared
{
    public class GraphWrapperResizable : GraphWrapperAbstract
    {
        private float totalTime;

        private List<float> values;
        private List<float> timestamps;

        protected override IList<float> Values => values;
        protected override IList<float> Timestamps => timestamps;

        public GraphWrapperResizable(string id, Color color, float totalTime, bool useFilling = false) : base(id, color, useFilling)
        {
            this.totalTime = totalTime;
            this.values = new List<float>();
            timestamps = new List<float>();
        }

        public override void SetValue(int index, float value, float time)
        {
            // Unwritten gaps hold value 0 at time 0 until they are written.
            while (index >= values.Count)
            {
                values.Add(0f);
                timestamps.Add(0f);
            }

            if (time > totalTime)
                totalTime = time;

            values[index] = value;
            timestamps[index] = time;

            // To avoid problems when dropping connection
            for (int i = index; i < TotalSamples; i++)
            {
                // Later samples older than the new one take its time and value, keeping timestamps
                // non-decreasing for the binary search. Writing t=5 at index 2 while index 3 holds
                // 4 sets index 3 to t=5.
                if (timestamps[i] < timestamps[index])
                {
                    timestamps[i] = timestamps[index];
                    values[i] = values[index];
                }
            }

            refreshId++;
        }

        public override float TotalTime => totalTime;
    }
}
