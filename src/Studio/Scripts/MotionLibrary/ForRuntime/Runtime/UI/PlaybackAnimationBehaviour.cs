/*
 * Relays the playback state of the controller's current PlaybackAnimation to UnityEvents set in
 * the inspector. When the controller reports a new clip, it subscribes to that clip's start,
 * pause, stop and loop events. It then fires the events matching the clip's current state, so
 * bound UI matches the clip at once. Awake requires playbackController to be assigned.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.MotionLibrary.Models;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class PlaybackAnimationBehaviour : MonoBehaviour {

        [SerializeField] private MotionLibraryClipPlaybackController playbackController;
        [SerializeField] private UnityEvent onStart;
        [SerializeField] private UnityEvent onPause;
        [SerializeField] private UnityEvent onStop;
        [SerializeField] private UnityEvent onLoopEnabled;
        [SerializeField] private UnityEvent onLoopDisabled;

        /// <summary>
        /// Read through the controller each time, so it always refers to the clip the controller
        /// holds now.
        /// </summary>
        private PlaybackAnimation playbackAnimation => playbackController?.playbackClip;
        private void Awake() {
            playbackController.onAnimationClipReady += PlaybackController_onAnimationClipReady;
        }


        private void ClearHandlers() {
            // Removes these handlers from the clip the controller holds at call time; it runs
            // before subscribing, so a repeated ready event for the same clip does not add them
            // twice.
            if (playbackAnimation == null) return;
            playbackAnimation.onPlaybackStart -= PlaybackAnimation_onPlaybackStart;
            playbackAnimation.onPlaybackPause -= PlaybackAnimation_onPlaybackPause;
            playbackAnimation.onPlaybackStop -= PlaybackAnimation_onPlaybackStop;
            playbackAnimation.onLoopChanged -= PlaybackAnimation_onLoopChanged;
        }

        private void PlaybackController_onAnimationClipReady(object sender, EventArgs e) {
            ClearHandlers();
            if (playbackAnimation == null) {
                Debug.LogError("PlaybackController Clip is ready, but no PlaybackClip is found.",
                    transform);
                return;
            }

            playbackAnimation.onPlaybackStart += PlaybackAnimation_onPlaybackStart;
            playbackAnimation.onPlaybackPause += PlaybackAnimation_onPlaybackPause;
            playbackAnimation.onPlaybackStop += PlaybackAnimation_onPlaybackStop;
            playbackAnimation.onLoopChanged += PlaybackAnimation_onLoopChanged;

            // A clip that is not playing reports stop, not pause, so the UI starts from a stopped
            // state.
            if (playbackAnimation.IsPlaying) {
                onStart?.Invoke();
            }
            else {
                onStop?.Invoke();
            }

            if (playbackAnimation.IsLooping) {
                onLoopEnabled?.Invoke();
            }
            else {
                onLoopDisabled?.Invoke();
            }
        }

        private void PlaybackAnimation_onLoopChanged(object sender, EventArgs<bool> e) {
            // The event value carries the new loop flag.
            if (e.value) {
                onLoopEnabled?.Invoke();
            }
            else {
                onLoopDisabled.Invoke();
            }
        }

        private void PlaybackAnimation_onPlaybackStop(object sender, EventArgs e) {
            onStop?.Invoke();
        }

        private void PlaybackAnimation_onPlaybackPause(object sender, EventArgs e) {
            onPause?.Invoke();
        }

        private void PlaybackAnimation_onPlaybackStart(object sender, EventArgs e) {
            onStart?.Invoke();
        }
    }
}
