/*
 * Adds total time and sample count to IRelativeBrush, so callers can convert times to relative
 * positions and scan every sample.
 */
using Jalvorix.Smartsuit.Studio.Drawing;

namespace Studio.Scripts.Graphs
{
    public interface IGraphBrush : IRelativeBrush
    {
        float TotalTime { get; }
        int TotalSamples { get; }
    }
}
