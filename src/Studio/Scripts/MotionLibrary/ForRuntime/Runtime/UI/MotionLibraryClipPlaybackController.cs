/*
 * Owns the PlaybackAnimation for one preview clip, advances it each frame while it plays, and
 * raises events that other components listen to. SetClip requests the preview data, and
 * SetAnimationClip replaces the playback object and then raises onAnimationClipReady. Update and
 * GoToNormalizedTime raise onAnimationClipUpdate so views repose the character. Most commands do
 * nothing, and getters return 0, while no clip is set.
 */
using System;
using Jalvorix.MotionLibrary;
using Jalvorix.MotionLibrary.Models;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    internal class MotionLibraryClipPlaybackController : MonoBehaviour {
        /// <summary>
        /// Step in seconds for GoForward and GoBackward, measured from the current animation time:
        /// at 12 s, forward targets 22 s and backward targets 2 s.
        /// </summary>
        private const float FORWARD_SECONDS = 10f;
        
        [SerializeField] private bool loopOnStart = true;
        [SerializeField] private bool autoPlay;

        public event EventHandler<EventArgs> onAnimationClipReady;
        public event EventHandler<EventArgs> onAnimationClipUpdate;

        public PlaybackAnimation playbackClip { get; private set; }

       
        private void Update() {
            if (playbackClip == null) return;

            if (playbackClip.IsPlaying) {
                playbackClip.Update(Time.deltaTime);
                onAnimationClipUpdate?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetAnimationClip(JalvorixPreviewAnimation previewAnimation, AnimationPlaceholder placeHolder,
            bool shouldStartClipPlay = true) {
            playbackClip = new PlaybackAnimation(previewAnimation, placeHolder);
            playbackClip.SetLoop(loopOnStart);

            // Playback starts only when the caller asks and autoPlay is enabled; otherwise the
            // clip waits for Play.
            if (shouldStartClipPlay && autoPlay) {
                playbackClip.Play();
            }

            // Raised after loop and play state are set, so listeners see the new clip's final
            // state.
            onAnimationClipReady?.Invoke(this, EventArgs.Empty);
        }

        public void GoForward() {
            playbackClip?.GoToTime(playbackClip.GetAnimationTime() + FORWARD_SECONDS);
        }

        public void GoBackward() {
            playbackClip?.GoToTime(playbackClip.GetAnimationTime() - FORWARD_SECONDS);
        }

        public void SetClip(MotionLibraryClip motionLibraryClip) {
            // The clip is set inside the callback that GetPreviewClip invokes with the preview and
            // its placeholder.
            motionLibraryClip.GetPreviewClip((preview, placeHolder) => {
                SetAnimationClip(preview, placeHolder);
            });
        }

        public void GoToNormalizedTime(float normalizedTime) {
            playbackClip.GoToNormalizedTime(normalizedTime);
            // Raised so views update the pose even while playback is paused.
            onAnimationClipUpdate?.Invoke(this, EventArgs.Empty);
        }

        public float GetAnimationTime() {
            return playbackClip?.GetAnimationTime() ?? 0f;
        }

        public float GetPlaybackTime() {
            return playbackClip?.GetPlaybackTime() ?? 0f;
        }

        public float GetNormalizedPlaybackTime() {
            return playbackClip?.GetNormalizedPlaybackTime() ?? 0f;
        }

        public void TogglePlay() {
            if (playbackClip == null) return;

            if (playbackClip.IsPlaying) {
                Pause();
            }
            else {
                Play();
            }
        }

        public void Play() {
            playbackClip?.Play();
        }

        public void Pause() {
            playbackClip?.Pause();
        }

        public void Freeze(bool freeze) {
            if (playbackClip != null) {
                playbackClip.FreezePlayback = freeze;
            }
        }

        public void ToggleLoop() {
            playbackClip?.SetLoop(!playbackClip.IsLooping);
        }

        public void SetPlaybackSpeed(float speed) {
            playbackClip?.SetSpeed(speed);
        }
    }
}
