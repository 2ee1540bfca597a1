/*
 * Each frame during play, recolors this Selectable's normal, disabled, highlighted and pressed
 * states. It uses the MyColor of the nearest IHaveColor found through its parents, or
 * _defaultColor when none is found.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class ApplyColorFromMaster : Selectable
    {
        [SerializeField] private Color _defaultColor = Color.white;    
        private void LateUpdate()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            var controlInv = this.GetComponentInParentPerformance<IHaveColor>();
            // ColorBlock is a struct, so the copy is edited and then assigned back to colors.
            var cb = colors;
            cb.normalColor = controlInv != null ? controlInv.MyColor : _defaultColor;
            cb.disabledColor = controlInv != null ? controlInv.MyColor : _defaultColor;
            cb.highlightedColor = controlInv != null ? controlInv.MyColor : _defaultColor;
            cb.pressedColor = controlInv != null ? controlInv.MyColor : _defaultColor;
            colors = cb;
        }
    }
}
