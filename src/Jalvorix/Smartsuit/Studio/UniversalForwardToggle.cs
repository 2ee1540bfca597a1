/*
 * Drives one toggle that forwards, or stops forwarding, every prop, live actor and unattached VR
 * tracker at once. Start looks up the three by-bool providers from the parents. State reads them
 * through IsOn and writes them through ApplyForwardValue.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;

using System.Linq;

using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class UniversalForwardToggle : MonoBehaviour, IToggleState
    {
        private DataSourceProviderVrByBool _vrData;
        private DataSourceProviderActorsByBool _liveActors;
        private DataSourceProviderPropsByBool _props;

        void Start()
        {
            _vrData = gameObject.GetComponentInParentPerformance<DataSourceProviderVrByBool>();
            _liveActors = gameObject.GetComponentInParentPerformance<DataSourceProviderActorsByBool>();
            _props = gameObject.GetComponentInParentPerformance<DataSourceProviderPropsByBool>();
        }


        /// <summary>
        /// The getter reads all three sources, and the setter writes all three.
        /// </summary>
        public int State
        {
            // 0 means everything is forwarded and 1 means at least one item is not. Setting 0
            // forwards all, and any other value stops forwarding.
            get => IsOn() ? 0 : 1;
            set => ApplyForwardValue(value == 0);
        }

        private bool IsOn()
        {
            // All returns true on an empty sequence, so a source with no items never blocks the on
            // state. The checks stop at the first source that fails.
            var allActorsChecked = _props.Data.All(d => d.forward);
            
            if (!allActorsChecked)
                return false;

            var allLiveActorsChecked = _liveActors.Data.All(a => a.Actor.forwardActor);

            if (!allLiveActorsChecked)
                return false;

            // Attached trackers are skipped here and in ApplyForwardValue, so they never affect
            // the toggle.
            return _vrData.Data.Where(d => !d.IsAttached).All(d => d.forward);
        }

        private void ApplyForwardValue(bool value)
        {
            _props?.Data.WhereAndAct(
                d => d.forward != value,
                d =>
                {
                    // Props are switched through VisibilityState, 2 to forward and 0 otherwise,
                    // and each changed prop is stored. The next pass then sets that state on every
                    // prop, changed or not.
                    d.VisibilityState = value ? 2 : 0;
                    StoreWarehouse.Get<StoreProp>().Store(d);
                }
            );
            _props?.Data.ForeachAct(d => d.VisibilityState = value ? 2 : 0);
            _liveActors?.Data.WhereAndAct(
                a => a.Actor.forwardActor != value,
                a => a.Actor.forwardActor = value
            );
            _vrData?.Data.WhereAndAct(
                d => !d.IsAttached && d.forward != value,
                d => d.forward = value
            );
        }
    }
}
