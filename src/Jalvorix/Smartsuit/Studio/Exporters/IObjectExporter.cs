/*
 * Exporter initialized from a Transform, a depth value and a frame rate.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public interface IObjectExporter : IExporter
    {
        void Init(Transform transform, int depth, float fps);
    }
}
