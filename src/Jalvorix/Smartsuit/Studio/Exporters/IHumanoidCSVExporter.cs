/*
 * Humanoid exporter whose CSV initializer also takes CSVOptions.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public interface IHumanoidCSVExporter : IHumanoidExporter
    {
        void InitCSV(SkeletonRig skeletonRig, bool useRoot, CSVOptions csvOptions);
    }
}
