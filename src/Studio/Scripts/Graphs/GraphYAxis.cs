/*
 * Brush that draws a filled yellow column only at relative position 0, which gives a vertical line
 * at the left edge. Its RefreshID is a constant 0.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Drawing;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public class GraphYAxis : IRelativeBrush
    {
        public float GetColumnHeight(uint index, float relativeColumn)
        {
            // The exact float comparison means only a column sampled exactly at 0 gets full
            // height.
            return relativeColumn == 0 ? 1 : 0;
        }

        public Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return Colors.Yellow;
        }

        public bool UseFilling()
        {
            return true;
        }

        public uint RefreshID()
        {
            return 0;
        }

        public float ZeroHeight()
        {
            return 0f;
        }
    }
}
