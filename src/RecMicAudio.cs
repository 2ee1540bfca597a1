/*
 * Records the default microphone for up to maxLength seconds at the output sample rate, then trims
 * the clip to the captured samples before SavWav.Save writes it to savePath.
 */
using UnityEngine;

public class RecMicAudio : MonoBehaviour, IRecAudio
{

    public int maxLength = 60;
    AudioClip buffer;

    public void StartRecording ()
    {
        buffer = Microphone.Start(null, false, maxLength, AudioSettings.outputSampleRate);
    }

    public void StopRecording (string savePath)
    {
        int position = Microphone.GetPosition(null);
        Microphone.End(null);
        // Trims only an early stop; a position of 0 or the full length keeps the whole buffer.
        if (position > 0 && position < buffer.samples)
        {
            float[] samples = new float[position * buffer.channels];
            buffer.GetData(samples, 0);
            AudioClip trimmed = AudioClip.Create(buffer.name, position, buffer.channels, buffer.frequency, false);
            trimmed.SetData(samples, 0);
            buffer = trimmed;
        }
        SavWav.Save(savePath, buffer);
    }

}
