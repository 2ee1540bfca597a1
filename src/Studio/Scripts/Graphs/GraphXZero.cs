/*
 * Brush that draws a flat yellow line at half the drawing's height with no fill. Its RefreshID is
 * a constant 0 and its zero height is 0.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio.Drawing;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public class GraphXZero : IRelativeBrush
    {
        public float GetColumnHeight(uint index, float relativeColumn)
        {
            return 0.5f;
        }

        public Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return Colors.Yellow;
        }

        public bool UseFilling()
        {
            return false;
        }

        public uint RefreshID()
        {
            return 0;
        }

        public float ZeroHeight()
        {
             return 0;
        }
    }
}
