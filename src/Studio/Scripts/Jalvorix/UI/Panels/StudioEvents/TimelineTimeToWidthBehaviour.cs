/*
 * Converts a recording timestamp into a pixel length on the zoomed timeline and sends it to
 * onConvert. Zoom bounds come from MemoryBehavior, which is called with 0 and 1 as second
 * arguments.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class TimelineTimeToWidthBehaviour : MonoBehaviour
    {
        [SerializeField] private RectTransform timelineContainer;
        [SerializeField] private UnityEventFloat onConvert;

        public void Convert(float value)
        {
            var timestamp = value;
            var timestampNormalized = 0 / RawPlayback.currentRecording.Duration;
            var t = timestamp / RawPlayback.currentRecording.Duration;
            var zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            var zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            var zoomedStart = (timestampNormalized - zoomStart) / (zoomEnd - zoomStart);
            var zoomedTime = (t - zoomStart) / (zoomEnd - zoomStart);
            // zoomStart cancels out, leaving t / (zoomEnd - zoomStart) times the width. With
            // Duration 10, value 5, zoom 0.25 to 0.75 and width 400: zoomedStart is -0.5,
            // zoomedTime is 0.5, and the result is 400.
            var result = (zoomedTime - zoomedStart) * timelineContainer.rect.width;

            onConvert.Invoke(result);
        }
    }
}
