/*
 * Hook that takes a panel into its own transform hierarchy, shows it, and pins it to the hook's
 * local origin, optionally with a new pivot.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class FloatingPanelHookHierarchy : FloatingPanelHook
    {
        [SerializeField] private bool _updatePivot;
        [SerializeField] private Vector2 _newPivot;

        /// <summary>
        /// Does nothing when no panel is assigned; otherwise reparents the panel under this
        /// transform so UpdatePanelPosition starts managing it.
        /// </summary>
        public void GrabControl()
        {
            if (!panel)
            {
                return;
            }

            Debug.Log("Grabbing control of panel");
            panel.PanelVisibility = true;
            panel.transform.SetParent(transform);
        }

        protected override void UpdatePanelPosition()
        {
            // Only acts while the panel is still a direct child of this transform; once reparented
            // elsewhere the panel is left where it is.
            if (panel.transform.parent == transform)
            {
                if (_updatePivot)
                {
                    panel.PanelTransform.pivot = _newPivot;
                }

                panel.transform.localPosition = Vector3.zero;
            }
        }
    }
}
