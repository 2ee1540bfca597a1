/*
 * Shows a cakeslice Outline while the inherited selection events report this object as selected.
 * The Outline is fetched or added on first use and starts disabled.
 */
using cakeslice;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Selectables
{
    public class SelectableBehaviour3DOutline : global::Jalvorix.Smartsuit.Studio.SelectableBehaviour
    {
        private Outline _outline;
        private Outline SelectableOutline
        {
            get
            {
                if (!_outline)
                {
                    _outline = GetComponent<Outline>();
                    if (!_outline)
                    {
                        _outline = gameObject.AddComponent<Outline>();
                    }
                    // A found or newly added outline is turned off at once, so nothing is outlined
                    // before a selection event.
                    _outline.enabled = false;
                }
                return _outline;
            }
        }

        protected override void BehaviourStarted()
        {
            // OnEnable runs before Start, so its first event finds no listener. The first
            // LateUpdate re-runs the check and enables the outline if the object is already
            // selected.
            OnSelected.AddListener(() => SelectableOutline.enabled = true);
            OnDeselected.AddListener(() => SelectableOutline.enabled = false);
            
            SelectableOutline.enabled = false;
        }
    }
}
