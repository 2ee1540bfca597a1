/*
 * Two-way playback progress bar. While the user drags it, playback is paused and seeks to the
 * slider's fraction of the duration. Otherwise the slider follows the current playback time.
 * Playback resumes on release only if it was playing when the press began.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using Jalvorix.Smartsuit.Studio;

[RequireComponent(typeof(UnityEngine.UI.Slider))]
public class PlaybackProgressSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    UnityEngine.UI.Slider slider;
    bool down = false;
    bool continueOnUp = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        // The state is captured before pausing, so the release can tell whether to resume.
        continueOnUp = RawPlayback.PlayingS;

        if (RawPlayback.PlayingS)
            RawPlayback.PauseS();

        down = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(continueOnUp)
            RawPlayback.PlayS(); // continue if was playing before

        down = false;
    }

    void Start()
    {
        
        slider = this.GetComponentPerformance<UnityEngine.UI.Slider>();

    }

    void Update()
    {

        if (down)
        {
            if (RawPlayback.currentRecording != null)
            {
                // Converts the fraction to seconds. For example, a slider at 0.25 on a 20 second
                // recording seeks to 5.
                RawPlayback.GoToS(slider.value * RawPlayback.currentRecording.Duration);
            }
        }
        else if (RawPlayback.currentRecording != null)
        {
            // The inverse mapping: 5 seconds into 20 puts the slider at 0.25.
            slider.value = RawPlayback.S_CurrentTime / RawPlayback.currentRecording.Duration;
        }

    }
}
