/*
 * Lets two sliders trim the part of a loaded recording that gets played. Each file load resets the
 * sliders to the full range and hands the region to playback. SetMinimum and SetMaximum turn
 * slider fractions into times and keep the start and end at least minimumRegion apart.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class PlaybackRegion : MonoBehaviour
{
    NorreNix.RecRegion region = new NorreNix.RecRegion();

    public UnityEngine.UI.Slider minimumRegionSlider;
    public UnityEngine.UI.Slider maximumRegionSlider;

    /// <summary>
    /// The smallest allowed gap between start and end, in the same units as the recording's
    /// Duration.
    /// </summary>
    public float minimumRegion = 0.1f;

    void Start()
    {
        // Subscribing to loading update
        RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
    }

    void OnDestroy()
    {
        RawPlayback.OnFileLoaded -= RawPlayback_OnFileLoaded;
    }
    void RawPlayback_OnFileLoaded()
    {
        // resetting the slider
        minimumRegionSlider.value = 0;
        maximumRegionSlider.value = 1;

        region.StartTime = 0;
        // On load the region covers the whole recording, matching sliders at 0 and 1.
        region.EndTime   = RawPlayback.currentRecording.Duration;

        // applying the region which the file will be played
        RawPlayback.region = region;
    }


    public void SetMinimum(float val)    // Slider
    {
        region.StartTime = val * RawPlayback.currentRecording.Duration;
        // Pulls the start back when it comes within minimumRegion of the end. For example, with a
        // duration and end of 10, a value of 0.995 gives 9.95, and 9.95 + 0.1 >= 10, so the start
        // becomes 9.9.
        if (region.StartTime + minimumRegion >= region.EndTime)
        {
            region.StartTime = region.EndTime - minimumRegion;
        }
    }

    public void SetMaximum(float val) // Slider
    {
        region.EndTime = val * RawPlayback.currentRecording.Duration;
        // The mirror of the start clamp: an end at 2.05 with a start of 2.0 becomes 2.1.
        if (region.EndTime - minimumRegion <= region.StartTime)
        {
            region.EndTime = region.StartTime + minimumRegion;
        }
    }
}
