/*
 * Fires onOpen or onClose once each time the floating panel with the given identity changes
 * visibility, checked every LateUpdate.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.VirtualProduction
{
    public class FloatingPanelVisibilityBehaviour: MonoBehaviour
    {
        public global::Jalvorix.Smartsuit.Studio.FloatingPanelIdentity identity;

        [SerializeField]
        private UnityEvent onOpen;

        [SerializeField]
        private UnityEvent onClose;

        private bool openFired;
        private bool closeFired;

        /// <summary>
        /// Clearing both flags makes the first LateUpdate after enabling fire the event that
        /// matches the current state, even if the state did not change.
        /// </summary>
        private void OnEnable()
        {
            openFired = false;
            closeFired = false;
        }

        private void LateUpdate()
        {
            var panel = global::Jalvorix.Smartsuit.Studio.FloatingPanel.Get(identity);

            // Setting one flag clears the other, so the events alternate: open, close, open.
            if (panel.PanelVisibility && !openFired)
            {
                onOpen.Invoke();
                openFired = true;
                closeFired = false;
            }

            if (!panel.PanelVisibility && !closeFired)
            {
                onClose.Invoke();
                openFired = false;
                closeFired = true;
            }
        }
    }
}
