/*
 * Applies a playback speed taken from a slider, pushing it to playback and to a text label every
 * frame.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

[RequireComponent(typeof(UnityEngine.UI.Slider))]
public class PlaybackSpeedSlider : MonoBehaviour
{
    UnityEngine.UI.Slider slider;
    public UnityEngine.UI.Text txt;

    float speed = 1.0f;


    void Start()
    {
        slider = this.GetComponentPerformance<UnityEngine.UI.Slider>();
        // Starts from the slider's initial value, so the inspector setting becomes the starting
        // speed.
        speed = slider.value;
    }

    public void UpdateSpeed(float value)
    {
        speed = value;
    }

    void Update()
    {
        txt.text = speed.ToString("0.000");
        // The stored speed is written every frame, so playback keeps following this component
        // while it is active.
        RawPlayback.PlaybackSpeedS = speed;
    }

    public void Reset1()
    {
        // Changes only the stored speed. The next Update pushes 1 to playback, but the slider is
        // not moved.
        speed = 1;
    }

}
