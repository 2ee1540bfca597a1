/*
 * Caches this object's RectTransform into _rect in Start, using the GetComponentPerformance
 * extension method.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class RectTransformSizeExpose : MonoBehaviour
    {
        private RectTransform _rect;

        private void Start()
        {
            _rect = this.GetComponentPerformance<RectTransform>();
        }
    }
}
