/*
 * Sliding-window graph that ignores indices and appends each sample. Before appending, it drops
 * leading samples that are more than the window older than the new time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Studio.Scripts.Graphs.GraphShared
{
    public class GraphWrapperResizableWindow : GraphWrapperAbstract
    {
        private float totalTime;

        private readonly float _timeWindow;
        
        private List<float> values;
        private List<float> timestamps;

        protected override IList<float> Values => values;
        protected override IList<float> Timestamps => timestamps;
        
        public GraphWrapperResizableWindow(string id, float timeWindow, Color color, bool useFilling = false) : base(id, color, useFilling)
        {
            this.values = new List<float>();
            timestamps = new List<float>();

            this._timeWindow = timeWindow;
        }

        public override void SetValue(int index, float value, float time)
        {
            //For Resizable graph we ignore the Index
            SetValue(value, time);
        }
        
        public void SetValue(float value, float time)
        {
            // With window 10 and time 25, leading samples before t=15 are removed, while one
            // exactly at 15 stays.
            while (timestamps.Count > 0 && time - timestamps[0] > _timeWindow)
            {
                timestamps.RemoveAt(0);
                values.RemoveAt(0);
            }
            
            // totalTime starts at 0 and only grows, so relative lookups span from 0, not from the
            // window start.
            if (time > totalTime)
                totalTime = time;

            values.Add(value);
            timestamps.Add(time);
            
            refreshId++;
        }

        public override float TotalTime => totalTime;
    }
}
