/*
 * Assigns the camera tagged MainCamera as the Canvas's worldCamera. It tries in Start and then on
 * every Update until such a camera exists, then disables itself so Update stops running.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    [RequireComponent(typeof(Canvas))]
    public class SetMainCameraToCanvas : MonoBehaviour
    {
        private Camera MainCamera
        {
            get
            {
                // The tag search runs on every read of this property, so TrySetCamera searches up
                // to twice per call.
                GameObject cameraObject = GameObject.FindWithTag("MainCamera");
                return cameraObject ? cameraObject.GetComponent<Camera>() : null;
            }
        }


        private void Start()
        {
            TrySetCamera();
        }

        private void Update()
        {
            TrySetCamera();
        }

        private void TrySetCamera()
        {
            if (MainCamera)
            {
                GetComponent<Canvas>().worldCamera = MainCamera;
                this.enabled = false;
            }
        }
    }
}
