/*
 * Contract for a drawable graph: brush column queries plus an ID, time span, sample count and
 * label color.
 */
using Jalvorix.Smartsuit.Studio.Drawing;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface IGraphBrush : IRelativeBrush, IValuable
    {
        string ID { get; }

        float TotalTime { get; }
        int TotalSamples { get; }

        Color LabelColor { get; }
    }
}
