/*
 * Maps the visibility of the nearest IControlVisibility parent to an int toggle state: 0 means
 * visible, 1 means hidden.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine.Scripting;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ControlVisibilityToggle : MonoBehaviour, IToggleState
    {
        public int State
        {
            get
            {
                var controlInv = this.GetComponentInParentPerformance<IControlVisibility>();
                return controlInv.GetVisibility() ? 0 : 1;
            }
            set
            {
                var controlInv = this.GetComponentInParentPerformance<IControlVisibility>();
                // Any value other than 0, not only 1, hides the control.
                controlInv.SetVisibility(value == 0 ? true : false);
            }
        }
    }
}
