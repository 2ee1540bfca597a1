/*
 * Maps the forward flag of the nearest IControlForward parent to an int toggle state, where 0
 * means forward is set and 1 means it is not.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine.Scripting;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ControlForwardToggle : MonoBehaviour, IToggleState
    {
        public int State
        {
            get
            {
                var controlInv = this.GetComponentInParentPerformance<IControlForward>();
                return controlInv.GetForward() ? 0 : 1;
            }
            set
            {
                var controlInv = this.GetComponentInParentPerformance<IControlForward>();
                // Any nonzero value clears forward.
                controlInv.SetForward(value == 0 ? true : false);
            }
        }
    }
}
