/*
 * Each frame, shows whether recording is active together with the recorder's recKC value.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class MinimalRecorderIndicator : MonoBehaviour
{
    public BoolReference isRecording;
    public UnityEngine.UI.Text indicator;
    void Start() { }

    void Update()
    {
        // Rebuilt every frame from the shared flag and the recorder's static instance, so the
        // recorder must exist before this Update runs.
        indicator.text = isRecording.Value ? ("Recording (" + SuitDataRecorder.I.recKC + ")") : ("Not recording (" + SuitDataRecorder.I.recKC + ")");
    }
}
