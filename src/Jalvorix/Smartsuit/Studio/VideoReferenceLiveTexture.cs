/*
 * Shows the selected video source in a RawImage every frame, sizing it from the source and
 * flipping it horizontally or vertically according to two bool variables. A placeholder object is
 * shown when the current camera is a dummy, and enabling the component refreshes the manager's
 * lists first.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class VideoReferenceLiveTexture : StudioBehavior
    {
        #region UNITY_METHODS

        private void OnEnable()
        {
            VideoReferenceManager.UpdateAllLists();
        }

        #endregion

        public DataSourceLiveCameras cameras;

        public RawImage rawimage;

        public BoolVariable Mirror;
        public BoolVariable MirrorVert;

        public DataSourceVideo video;

        public GameObject noVideoSource;

        public AspectRatioFitter fitter;

        private void LateUpdate()
        {
            if (rawimage && video)
            {
                if (fitter)
                {
                    fitter.aspectRatio = video.Ratio;
                }
                rawimage.rectTransform.sizeDelta = video.Size;
                rawimage.texture = video.texture;
                // An origin of 1 with a size of -1 samples the texture in reverse; for example,
                // Mirror true gives x 1 and width -1, a horizontal flip.
                rawimage.uvRect = new Rect(new Vector2(Mirror.Value ? 1 : 0, MirrorVert.Value ? 1 : 0),
                                            new Vector2(Mirror.Value ? -1 : 1, MirrorVert.Value ? -1 : 1));
            }

            if (noVideoSource && video)
            {
                // The placeholder shows only when a current camera exists and is flagged as a
                // dummy; a null camera hides it.
                noVideoSource.SetActive(video && video.CurrentCamera != null && video.CurrentCamera.isDummy);
            }
        }
    }
}
