/*
 * Button-facing hook that hands the Solution held by the nearest DataViewEntry<Solution>, found
 * through the parent lookup, to whatever listens on the serialized event.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    public class ExposeProjectFromEntry : MonoBehaviour
    {
        [SerializeField]
        private UnityEventSolution _exposed;

        public void ExposeSolution()
        {
            // The lookup result is not null-checked, so this object must sit under a Solution
            // entry when this is called.
            _exposed.Invoke(this.GetComponentInParentPerformance<DataViewEntry<Solution>>().Value);
        }
    }
}
