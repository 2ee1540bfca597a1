/*
 * Reports whether each foot is down, plus a title, as a filter feature.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public interface IStepEstimator : IFilterFeatures
    {
        bool FootLeftDown { get; }
        bool FootRightDown { get; }
        string Title { get; }
    }
}
