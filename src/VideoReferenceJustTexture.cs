/*
 * Copies a video source's texture into a RawImage every frame and matches an assigned aspect ratio
 * fitter to the source's ratio; it does no sizing or mirroring.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

public class VideoReferenceJustTexture : MonoBehaviour
{
    public RawImage rawimage;

    public AspectRatioFitter fitter;

    public DataSourceVideo video;
    private void Update()
    {
        if (rawimage && video)
        {
            if (fitter)
            {
                fitter.aspectRatio = video.Ratio;
            }
            rawimage.texture = video.texture;
        }
    }
}
