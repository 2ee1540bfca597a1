/*
 * Each frame, shows the loaded recording's file name and whether it is playing, or a placeholder
 * when nothing is loaded.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;


[RequireComponent(typeof(UnityEngine.UI.Text))]

public class RecName : MonoBehaviour
{
    UnityEngine.UI.Text txt;

    // Use this for initialization
    void Start()
    {
        // get reference to text element
        txt = this.GetComponentPerformance<UnityEngine.UI.Text>();
    }

    void Update()
    {
        // With no recording, shows the placeholder and skips reading file fields.
        if (RawPlayback.currentRecording == null)
        {
            txt.text = "...nothing loaded...";
            return;
        }

        txt.text = RawPlayback.currentRecording.filename + (RawPlayback.PlayingS ? ": playing" : ": not playing");
    }

}
