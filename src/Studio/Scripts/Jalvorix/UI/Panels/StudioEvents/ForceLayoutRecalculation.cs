/*
 * Rebuilds the layout of _target immediately when Recalculate is called, instead of waiting for
 * the next layout pass.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class ForceLayoutRecalculation : MonoBehaviour
    {
        public RectTransform _target;

        public void Recalculate()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_target);
        }
    }
}
