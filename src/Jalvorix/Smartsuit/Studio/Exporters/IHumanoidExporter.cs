/*
 * Exporter for humanoid rigs, initialized from a SkeletonRig, root flag and fps.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public interface IHumanoidExporter : IExporter
    {
        void Init(SkeletonRig skeletonRig, bool useRoot, float fps);
    }
}
