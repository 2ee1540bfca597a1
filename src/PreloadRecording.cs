/*
 * Reloads the most recently recorded file and starts playing it.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;


public class PreloadRecording : MonoBehaviour
{
    //this holds the last recording
    public RecInfoReference activeRecording;

    public void LoadLastRecordedFile()
    {
        // Stops and unloads any loaded recording before loading the new one.
        RawPlayback.StopS();
        if (RawPlayback.currentRecording != null)
        {
            RawPlayback.UnloadPlayback();
        }
        if (RawPlayback.LoadPlayback(RecInfo.Load(activeRecording.Value.fullpath),true))
        {
            // Playback only starts if the load reports success.
            RawPlayback.PlayS();
        }
    }

}
