/*
 * Shows or hides the nearest parent Canvas. When shown, it places that canvas one sorting order
 * above the canvas of the nearest StudioCanvasScaler on a different object. The first EnableCanvas
 * subscribes to UIScaler's canvasesSortedEvent so the offset is reapplied after each sort, and
 * OnDestroy unsubscribes.
 */
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Hider
{
    public class CanvasEnablerDisabler : MonoBehaviour
    {
        private bool isListenerSetup = false;
        
        public void EnableCanvas()
        {
            var canvas = GetComponentInParent<Canvas>();
            canvas.enabled = true;
            
            var scaler = GetComponentInParent<StudioCanvasScaler>();
            // Example: a scaler canvas at order 4 gives this canvas order 5. If the scaler sits on
            // this canvas's own object, the order is left unchanged.
            if (scaler != null && scaler.gameObject != canvas.gameObject)
            {
                canvas.sortingOrder = scaler.GetComponent<Canvas>().sortingOrder + 1;
            }

            // The flag keeps repeated enables from adding the listener more than once.
            if (!isListenerSetup)
            {
                UIScaler.I.canvasesSortedEvent.AddListener(UpdateThisSortOrder);
                isListenerSetup = true;
            }
        }
        
        public void DisableCanvas()
        {
            GetComponentInParent<Canvas>().enabled = false;
        }

        private void OnDestroy()
        {
            if (isListenerSetup && UIScaler.I != null)
            {
                UIScaler.I.canvasesSortedEvent.RemoveListener(UpdateThisSortOrder);
                isListenerSetup = false;
            }
        }

        private void UpdateThisSortOrder()
        {
            var canvas = GetComponentInParent<Canvas>();
            var scaler = GetComponentInParent<StudioCanvasScaler>();
            if (scaler != null && scaler.gameObject != canvas.gameObject)
            {
                canvas.sortingOrder = scaler.GetComponent<Canvas>().sortingOrder + 1;
            }
        }
    }
}
