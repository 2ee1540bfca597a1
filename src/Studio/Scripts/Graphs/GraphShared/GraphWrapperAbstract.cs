/*
 * Base class for sampled graphs drawn as brushes. Subclasses supply parallel Values and Timestamps
 * lists and a TotalTime. A relative column (a fraction of TotalTime) is mapped to a sample by
 * approximate binary search, then linearly interpolated between neighbours unless filling is on.
 * Every setter that changes appearance, and every subclass sample write, increments refreshId.
 * RefreshID() and the range getter compare that counter with lastRefreshId to recompute the cached
 * min/max only after a change.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Drawing;
using UnityEngine;

namespace Studio.Scripts.Graphs.GraphShared
{
    [System.Serializable]
    public abstract class GraphWrapperAbstract : global::Jalvorix.Smartsuit.Studio.IGraphBrush, IRelativeBrush
    {
        /// <summary>
        /// Multiplies the whole Color, alpha included, when the graph is not highlighted.
        /// </summary>
        const float lowlightEffect = .7f;

        Color color;

        protected uint refreshId;
        private bool useFilling;

        public bool enabled;
        public bool focused;

        private uint lastRefreshId;
        private Vector2 _range;
        private uint _brushId;

        private bool _highlight = true;
        private float _zoomFactor = 1f;
        private float _graphMax = 1f;
        private float _graphMin = -1f;
        
        public bool Highlight
        {
            get => _highlight;
            set
            {
                if (_highlight == value) return;
                _highlight = value;
                refreshId++;
            }
        }

        public float ZoomFactor
        {
            get => _zoomFactor;
            set
            {
                if (value == _zoomFactor) return;
                _zoomFactor = value;
                refreshId++;
            }
        }

        public string ID { get; set; }

        protected abstract IList<float> Values { get; }
        protected abstract IList<float> Timestamps { get; }

        public float GraphMax
        {
            get => _graphMax;
            set
            {
                if (value == _graphMax) return;
                _graphMax = value;
                refreshId++;
            }
        }

        public float GraphMin
        {
            get => _graphMin;
            set
            {
                if (value == _graphMin) return;
                _graphMin = value;
                refreshId++;
            }
        }

        public GraphWrapperAbstract(string id, Color color, bool useFilling)
        {
            ID = id;
            this.color = color;
            this.useFilling = useFilling;
        }

        public Vector2 range
        {
            get {
                // Shares lastRefreshId with RefreshID(), so whichever reads first after a change
                // recomputes the range.
                if (refreshId != lastRefreshId)
                {
                    lastRefreshId = refreshId;
                    _range = CalculateRange();
                } 

                return _range;
            }
        }

        public abstract void SetValue(int index, float value, float time);

        private float Normalize(float value)
        {
            // Maps GraphMin to 0 and GraphMax to 1 after zooming the raw value. With min -1, max 1
            // and zoom 1, a value of 0 gives (0+1)/2 = 0.5. Zoom scales around zero, not around
            // the middle of the range.
            return (value * ZoomFactor - GraphMin + Padding) / (GraphMax - GraphMin + Padding * 2);
        }

        private float Padding => 0f;

        public float GetColumnHeight(uint index, float relativeColumn)
        {
            // Example: 0.5 on a 20-second graph looks up t = 10.
            float actualTime = TotalTime * relativeColumn;
            int searchIndex = SearchUtils.FindIndexApproximateBinarySearch(Timestamps, actualTime);
            // Keeps the search result inside the list before indexing.
            searchIndex = Mathf.Clamp(searchIndex, 0, Values.Count - 1);

            float val = Values[searchIndex];

            // Filling mode returns the raw sample, with no interpolation and no normalization.
            if (useFilling)
            {
                return val;
            }

            // Interpolation needs neighbours on both sides, so the first and last samples are used
            // as found, though still normalized.
            if (searchIndex > 0 && searchIndex < Values.Count - 1)
            {
                float nextTime = 0f;
                float prevTime = 0f;

                int currentIndex = searchIndex;
                int nextIndex = searchIndex;

                // If the time is after the found sample, the value blends toward the next sample;
                // if before, it blends from the previous one. An exact hit leaves both times at 0
                // and keeps the sample. Example: timestamps 1,2,3, values 10,20,30, t=2.5 found at
                // index 1 gives Lerp(20,30,0.5) = 25.
                if (actualTime > Timestamps[searchIndex])
                {
                    nextIndex = searchIndex + 1;
                    prevTime = Timestamps[searchIndex];
                    nextTime = Timestamps[searchIndex + 1];
                }
                else if (actualTime < Timestamps[searchIndex])
                {
                    currentIndex = searchIndex - 1;
                    prevTime = Timestamps[searchIndex - 1];
                    nextTime = Timestamps[searchIndex];
                }

                // Equal neighbouring timestamps would divide by zero, so the found sample is kept.
                if (nextTime != prevTime)
                {
                    val = Mathf.Lerp(Values[currentIndex], Values[nextIndex], (actualTime - prevTime) / (nextTime - prevTime));
                }

            }

            return Normalize(val);
        }
        
        public int GetIndexFromTime(float time)
        {
            return SearchUtils.FindIndexApproximateBinarySearch(Timestamps, time);
        }

        /// <summary>
        /// Uses the same lookup as GetColumnHeight but returns the value without zoom or
        /// normalization.
        /// </summary>
        public float GetColumnValue(float relativeTime)
        {
            float actualTime = TotalTime * relativeTime;
            int searchIndex = SearchUtils.FindIndexApproximateBinarySearch(Timestamps, actualTime);
            searchIndex = Mathf.Clamp(searchIndex, 0, Values.Count - 1);

            float val = Values[searchIndex];

            if (useFilling)
            {
                return val;
            }

            if (searchIndex > 0 && searchIndex < Values.Count - 1)
            {
                float nextTime = 0f;
                float prevTime = 0f;

                int currentIndex = searchIndex;
                int nextIndex = searchIndex;

                if (actualTime > Timestamps[searchIndex])
                {
                    nextIndex = searchIndex + 1;
                    prevTime = Timestamps[searchIndex];
                    nextTime = Timestamps[searchIndex + 1];
                }
                else if (actualTime < Timestamps[searchIndex])
                {
                    currentIndex = searchIndex - 1;
                    prevTime = Timestamps[searchIndex - 1];
                    nextTime = Timestamps[searchIndex];
                }

                if (nextTime != prevTime)
                {
                    val = Mathf.Lerp(Values[currentIndex], Values[nextIndex], (actualTime - prevTime) / (nextTime - prevTime));
                }

            }

            return val;
        }


        public float NormalizedGraphValue(float relativeTime)
        {
            var value = GetColumnValue(relativeTime);
            // Divides by the larger bound magnitude, so with min -2 and max 1 a value of 1 becomes
            // 0.5.
            var maxValue = Mathf.Max(Mathf.Abs(_graphMax), Mathf.Abs(_graphMin));
            return value / maxValue;
        }

        public Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return Highlight ? color : lowlightEffect * color;
        }

        public bool UseFilling()
        {
            return useFilling;
        }

        public uint RefreshID()
        {
            // Also computes on the first call, because refreshId and lastRefreshId both start at
            // 0.
            if(lastRefreshId != refreshId || !rangeAtLeastOnce)
            {
                _range = CalculateRange();
                rangeAtLeastOnce = true;
                lastRefreshId = refreshId;
            }

            return refreshId;
        }

        private bool rangeAtLeastOnce = false;

        public float ZeroHeight()
        {
            // Gives the zero line's fraction of the height. With min -1 and max 3 it is 0.25,
            // matching Normalize(0). A range that does not cross zero yields 0 if min is positive,
            // otherwise 1.
            if (_graphMin < 0 && _graphMax > 0)
            {
                return Mathf.Abs(_graphMin) / (_graphMax - _graphMin);
            }

            return _graphMin > 0 ? 0 : 1f;
        }

        public abstract float TotalTime { get; }

        public int TotalSamples => Values.Count;

        public Color LabelColor
        {
            get
            {
                if (!Highlight)
                    return lowlightEffect * color;

                return color;
            }
        }

        public Vector2 CalculateRange()
        {
            // With no samples, x stays float.MaxValue and y stays float.MinValue. The Vector3
            // local narrows back to a Vector2 on return.
            Vector3 bounds = new Vector2(float.MaxValue, float.MinValue);

            for (int i = 0; i < TotalSamples; i++)
            {
                var column = Values[i];
                bounds[0] = Mathf.Min(bounds[0], column);
                bounds[1] = Mathf.Max(bounds[1], column);
            }

            return bounds;
        }

        public string AsValue() => ID;
    }
}
