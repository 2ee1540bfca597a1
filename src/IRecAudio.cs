/// <summary>
/// Records audio alongside a recording and saves it at the end.
/// </summary>
public interface IRecAudio
{
    void StartRecording();
    void StopRecording(string savePath);
}
