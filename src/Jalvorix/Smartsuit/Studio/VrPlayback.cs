/*
 * Listens to the scene's TimeMachine and raises a frame event for each VR sample in the current
 * raw recording that playback reaches, but only when there are no playback actors and the
 * recording holds VR data. Moving forward emits every skipped frame in order; otherwise only the
 * frame for the new time is emitted.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using static SSRInfo;

namespace Jalvorix.Smartsuit.Studio
{
    public class VrPlayback : MonoBehaviour
    {
        [SerializeField]
        private TimeMachine timer = null;

        [SerializeField]
        private PlaybackEvent _timeOnFrame = null;

        [SerializeField]
        private DataSourceActors playbackActors;

        /// <summary>
        /// Last frame index handled; these early returns leave it unchanged.
        /// </summary>
        private int previousFrame = 0;

        void Start()
        {
            // Replaces any serialized timer with the first TimeMachine found in the scene.
            timer = FindObjectOfType<TimeMachine>();
            timer.OnTimeEvolved.AddListener(OnTimeEvolved);
        }

        private void OnTimeEvolved(float previousTime, float currentTime)
        {
            // Don't playback Vr data if there are actors
            if(playbackActors.Count > 0)
            {
                return;
            }

            if(RawPlayback.currentRecording == null)
            {
                return;
            }

            var vrRecording = RawPlayback.currentRecording.VrData;

            if(vrRecording.Count == 0 )
            {
                return;
            }

            var currentFrame = vrRecording.FindIndexApproximateBinarySearch(currentTime);

            // For example, going from frame 3 to frame 6 emits frames 4, 5 and 6.
            if(currentFrame > previousFrame)
            {
                for (int i = previousFrame + 1; i <= currentFrame; i++)
                {
                    if(i < vrRecording.Count)
                    {
                        _timeOnFrame.Invoke(new PlaybackData() {
                            Time = vrRecording[i].timestamp,
                            Frame = i
                        });
                    }
                }
            }
            else if(currentFrame < vrRecording.Count)
            {
                _timeOnFrame.Invoke(new PlaybackData() {
                    Time = vrRecording[currentFrame].timestamp,
                    Frame = currentFrame
                });
            }
            // Stored even when the index was past the end, so the next forward step resumes after
            // it.
            previousFrame = currentFrame;
        }
    }
}
