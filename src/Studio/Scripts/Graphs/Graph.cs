/*
 * Wraps another IGraphBrush and rescales its column heights to roughly 0..1. It uses the min and
 * max over all of the inner brush's samples, plus 5% padding on each side. The range is recomputed
 * only inside RefreshID, which runs when the inner brush's refresh ID changes or on the first
 * call. Heights read before that use whatever range holds.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Drawing;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public class Graph : MonoBehaviour, IGraphBrush, IRelativeBrush
    {
        public Vector2 range;
        public IGraphBrush Brush { private get; set; }

        private uint _brushId;
        private bool rangeAtLeastOnce;

        private float Normalize(float value)
        {
            // Example: range (0, 10) gives padding 0.5, so 0 maps to 0.5/11 ≈ 0.045 and 10 maps to
            // 10.5/11 ≈ 0.955.
            return (value - range[0] + Padding) / (range[1] - range[0] + 2 * Padding);
        }

        private float Padding
        {
            get { return (range[1] - range[0]) * 0.05f; }
        }

        public float GetColumnHeight(uint index, float relativeColumn)
        {
            // A missing brush is read as 0 before normalizing.
            var value = Brush?.GetColumnHeight(index, relativeColumn) ?? 0f;
            return Normalize(value);
        }

        public Color32 GetColumnColor(uint index, float relativeColumn)
        {
            if (Brush == null) return Colors.Black;

            return Brush.GetColumnColor(index, relativeColumn);
        }

        public bool UseFilling()
        {
            if (Brush == null) return false;

            return Brush.UseFilling();
        }

        public uint RefreshID()
        {
            if (Brush == null) return 0;
            // The flag forces one calculation even when the brush's ID happens to equal _brushId's
            // default of 0.
            if (_brushId != Brush.RefreshID() || !rangeAtLeastOnce)
            {
                // Recalculate range
                range = CalculateRange();
                _brushId = Brush.RefreshID();
                rangeAtLeastOnce = true;
            }

            return Brush.RefreshID();
        }

        public float ZeroHeight()
        {
            return 0;
        }

        public float TotalTime => Brush?.TotalTime ?? 0;
        public int TotalSamples => Brush?.TotalSamples ?? 0;

        public Vector2 CalculateRange()
        {
            if (Brush == null) return new Vector2(0, 1);
            // The bounds start inverted so the first sample sets both ends; with zero samples the
            // result stays (MaxValue, MinValue).
            Vector2 result = new Vector2(float.MaxValue, float.MinValue);
            for (int sampleId = 0; sampleId < TotalSamples; sampleId++)
            {
                // Samples series 0 at relative positions sampleId / TotalSamples, from 0 up to
                // just under 1.
                var currentValue = Brush.GetColumnHeight(0, sampleId * 1f / TotalSamples);

                result[0] = Mathf.Min(result[0], currentValue);
                result[1] = Mathf.Max(result[1], currentValue);
            }

            return result;
        }
    }
}
