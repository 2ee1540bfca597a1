/*
 * Synthetic sine-shaped brush with a fixed 20-second span and 2000 samples. It is always green,
 * never filled, and its refresh id is always 0.
 */
using System;
using Jalvorix.Smartsuit.Studio.Drawing;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SignGraph : IGraphBrush
    {
        public string ID { get; set; }

        private float randomOffset;
        private bool randomOffsetSet;

        public float TotalTime { get; } = 20f;
        
        public int TotalSamples { get; } = 2000;

        public Color LabelColor { get; } = Colors.Green;

        /// <summary>
        /// Each instance gets a new GUID as its ID, and the offset raises the sine frequency.
        /// </summary>
        public SignGraph(float offset)
        {
            ID = Guid.NewGuid().ToString();
            randomOffset = offset;
        }

        public float GetColumnHeight(uint index, float relativeColumn)
        {
            // Columns between 40% and 60% of the width are flattened to zero, which leaves a gap
            // in the middle. Elsewhere the height is sin(x·(5+offset))+0.5, so x=0.2 with offset 0
            // gives sin(1)+0.5 ≈ 1.34.
            if (relativeColumn > 0.4f && relativeColumn < 0.6f) return 0f;
            return (Mathf.Sin(relativeColumn * (5f + randomOffset))) + 0.5f;
        }

        public Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return Colors.Green;
        }

        public bool UseFilling()
        {
            return false;
        }

        public uint RefreshID()
        {
            return 0;
        }

        public string AsValue() => ID;

        public float ZeroHeight()
        {
            return 0;
        }
    }
}
