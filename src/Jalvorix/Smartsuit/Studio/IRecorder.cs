namespace Jalvorix.Smartsuit.Studio {
public interface IRecorder {
    public bool IsRecording();

    /// <summary>
    /// Start recording.
    /// </summary>
    public void StartCapture();

    /// <summary>
    /// Start recording.
    /// </summary>
    public void StartCapture(string baseFileName);

    public void StopCapture();

    /// <summary>
    /// A query alone: neither StartCapture overload takes or returns its result.
    /// </summary>
    public bool CanRecord();
}
}
