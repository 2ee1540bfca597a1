/*
 * Records microphone audio from a selected channel and assembles cached sample frames into
 * playable clips. DataSourceAudio starts a looping microphone capture for a live
 * SelectableAudioChannel and keeps that channel in current. It answers position and level queries
 * against that channel, while a playback channel reads from the recorded clip through an
 * AudioSource handed in with setPlayer. AudioCache is a separate buffer of float frames that
 * audioClip joins into one mono clip at the cache's frequency. StartRecording must run before
 * audio or Position, since both read current without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public struct AudioFrame
    {
        public float[] bytes;

        public AudioFrame(float[] bytes)
        {
            this.bytes = bytes;
        }
    }

    /// <summary>
    /// Frames is a List, so copies of this struct share one list; a default-constructed cache has a
    /// null list, which audioClip treats as nothing to build.
    /// </summary>
    public struct AudioCache
    {
        public int frequency;

        public List<AudioFrame> Frames;

        public AudioCache(int frequency)
        {
            this.frequency = frequency;
            this.Frames = new List<AudioFrame>();
        }

        /// <summary>
        /// Sizes the clip to the sum of all frame lengths, then writes each frame at a running
        /// offset, e.g. frames of 480 and 512 samples give a 992-sample clip with the second frame
        /// written at 480. With release set, the frames are cleared only after the clip is built.
        /// </summary>
        public AudioClip audioClip(bool release = false)
        {
            if (Frames == null)
            {
                return null;
            }

            int samples = 0;
            int seek = 0;
            foreach (var frame in Frames)
            {
                samples += frame.bytes.Length;
            }

            var result = AudioClip.Create("recording", samples, 1, frequency, false);
            foreach (var frame in Frames)
            {
                var max = Mathf.Max(frame.bytes);
                if (!result.SetData(frame.bytes, seek))
                {
                    Debug.Log("SetData failed");
                }

                seek += frame.bytes.Length;
            }

            if (release)
            {
                Frames.Clear();
            }

            return result;
        }
    }

    [CreateAssetMenu(fileName = "Audio.Asset", menuName = "Studio/Sources/Audio data", order = 12)]
    public class DataSourceAudio : ScriptableObject
    {
        public AudioClip recorded;

        public AudioClip input;
        [NonSerialized] public AudioCache cache;

        AudioSource player;
        
        private SelectableAudioChannel current;

        public void StartRecording(SelectableAudioChannel channel)
        {
            // Any running capture is ended while current still names the previous channel, because
            // EndRecording and IsRecording find the device through current.
            if ((input != null) || IsRecording)
            {
                EndRecording();
            }

            if (channel.isLive)
            {
                var devices = Microphone.devices;
                var found = false;
                foreach (var device in devices)
                {
                    if (device == channel.name)
                    {
                        found = true;
                    }
                }

                if(found)
                {
                    Microphone.GetDeviceCaps(channel.name, out var min, out var max);
                    // Capture loops over a 10 second buffer; when the device reports a maximum
                    // rate of 0, the output sample rate is used instead.
                    input = Microphone.Start(channel.name, true, 10, max == 0 ? AudioSettings.outputSampleRate : max);
                    Debug.Log(channel.name + " Enabled");
                }
                else
                {
                    Debug.LogError(channel.name + " could not be found.");
                }

            }
            // current is set even when the device was not found or the channel is not live, so
            // later queries switch on this channel.
            current = channel;
        }

        public AudioClip audio
        {
            get
            {
                if(current.isLive) return input;
                if(current.isPlayback) return recorded;
                return null;
            }
        }
        
        public SelectableAudioChannel CurrentAudio
        {
            get => current;
        }
        
        public int Position
        {
            get
            {
                if (current.isLive)
                {
                    return Microphone.GetPosition(current.name);
                }

                if (current.isPlayback && player != null)
                {
                    // Maps playback time to a sample index through the fraction of the clip
                    // played: a 10 s clip of 441000 samples at 2.5 s gives 0.25 and sample 110250.
                    float normtime = 1f / player.clip.length * player.time;
                    return Mathf.FloorToInt(player.clip.samples * normtime);
                }

                return 0;
            }
        }

        public void setPlayer(AudioSource a)
        {
            player = a;
        }
        
        public bool IsRecording => current != null && Microphone.IsRecording(current.name);


        /// <summary>
        /// Returns the largest squared sample in the window that ends just before the write
        /// position, e.g. a window of 128 at position 1000 reads from 871; it is 0 until enough
        /// samples exist, and a peak of -0.5 yields 0.25.
        /// </summary>
        public float LevelMax(int _sampleWindow = 128)
        {
            if (current == null)
            {
                return 0;
            }

            if (current.isLive && input != null)
            {
                float levelMax = 0;
                float[] waveData = new float[_sampleWindow];
                int micPosition = Position - (_sampleWindow + 1);
                if (micPosition < 0) return 0;
                input.GetData(waveData, micPosition);
                for (int i = 0; i < _sampleWindow; ++i)
                {
                    float wavePeak = waveData[i] * waveData[i];
                    if (levelMax < wavePeak)
                    {
                        levelMax = wavePeak;
                    }
                }

                return levelMax;
            }

            return 0;
        }


        /// <summary>
        /// Only stops a device that is still recording; otherwise input is left as it is.
        /// </summary>
        public void EndRecording()
        {
            if (IsRecording)
            {
                Debug.Log(current.name + " Disabled");
                Microphone.End(current.name);
                input = null;
            }
        }
    }
}
