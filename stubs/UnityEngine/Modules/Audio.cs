// Stand-in for Unity's audio module: clips hold real sample arrays, sources keep their settings and a play clock; nothing is heard, and there are no microphones.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] _data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        // As in Unity, reads and writes wrap around the end of the clip.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0)
            {
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _data[(start + i) % _data.Length];
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0 || offsetSamples < 0 || offsetSamples >= samples)
            {
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                _data[(start + i) % _data.Length] = data[i];
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        bool _playing;
        float _startedAt;
        float _pausedAt;

        // Playback position from the frame clock, wrapped when looping.
        public float time
        {
            get
            {
                if (!_playing)
                {
                    return _pausedAt;
                }
                float t = (Time.time - _startedAt) * pitch;
                return loop && clip != null && clip.length > 0f ? t % clip.length : t;
            }
            set
            {
                _pausedAt = value;
                _startedAt = Time.time - value / (pitch == 0f ? 1f : pitch);
            }
        }

        public bool isPlaying => _playing && clip != null && (loop || time < clip.length);

        public void Play()
        {
            _playing = true;
            time = 0f;
        }

        public void Pause()
        {
            _pausedAt = time;
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
            _pausedAt = 0f;
        }

        /// <summary>
        /// Nothing happens and no field changes; Unity plays the clip once, scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// This is a fixed, writable field; in Unity it is read-only and reports the output
        /// device's rate.
        /// </summary>
        public static int outputSampleRate = 48000;
    }

    // No capture devices: Start gives no clip and nothing records.
    public static class Microphone
    {
        public static string[] devices => new string[0];

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return null;
        }

        public static void End(string deviceName)
        {
        }

        public static bool IsRecording(string deviceName)
        {
            return false;
        }

        public static int GetPosition(string deviceName)
        {
            return 0;
        }

        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 0;
            maxFreq = 0;
        }
    }
}
