/*
 * Exposes the snapping flag of the nearest IControlSnapping among the parents as a toggle state.
 * Snapping on reads as 0 and off as 1; writing 0 turns snapping on, and any other value turns it
 * off.
 */
#nullable enable
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace Jalvorix.Smartsuit.Studio
{
    public class ControlSnappingToggle : MonoBehaviour, IToggleState
    {
        public int State
        {
            get => this.GetComponentInParentPerformance<IControlSnapping>().GetSnapping() ? 0 : 1;
            set => this.GetComponentInParentPerformance<IControlSnapping>().SetSnapping(value == 0);
        }
    }
}
