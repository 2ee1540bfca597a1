/*
 * Tracks the playing position of a preview animation while hiding its first 70 ms. playbackTime
 * holds seconds after that skipped lead-in. Update advances it while playing, and GoToTime wraps
 * it when looping or clamps it at the end and stops. The getters add the lead-in back to give
 * normalized or full-clip time, and Play, Pause, SetLoop and SetSpeed raise matching events.
 */
using System;
using UnityEngine;

namespace Jalvorix.MotionLibrary.Models
{
    internal class PlaybackAnimation
    {
        private const float SKIP_START_TIME = 0.07f; // Skipping 70ms at the beginning of all playback animations

        private JalvorixPreviewAnimation PreviewAnimation;
        internal AnimationPlaceholder AnimationPlaceholder { get; private set; }

        internal bool IsPlaying { get; private set; }
        /// <summary>
        /// When true, Update stops advancing time even though IsPlaying stays true.
        /// </summary>
        internal bool FreezePlayback;
        internal float PlaybackSpeed { get; private set; } = 1f;
        internal float Fps => 60f;
        /// <summary>
        /// Counts the frames after the lead-in, which takes ceil(0.07 * 60) = 5 frames: with
        /// Duration 2, floor(120) - 5 = 115.
        /// </summary>
        internal int TotalFrames => Mathf.FloorToInt(Fps * Duration) - SkipFirstFrames;
        /// <summary>
        /// Length after the skip; it is 0 when there is no preview animation, and GoToTime and
        /// GetNormalizedTime treat 0 as nothing to play.
        /// </summary>
        internal float Duration => PreviewAnimation == null ? 0 : PreviewAnimation.duration - SKIP_START_TIME;
        internal bool IsLooping { get; private set; }
        internal bool IsStopoped { get; private set; } = false;

        private int SkipFirstFrames => Mathf.CeilToInt(SKIP_START_TIME * Fps);
        private float SkipStartTimeNormalized => SKIP_START_TIME / Duration;

        private float playbackTime;

        public event EventHandler<EventArgs> onPlaybackStart;
        public event EventHandler<EventArgs> onPlaybackPause;
        public event EventHandler<EventArgs> onPlaybackStop;
        public event EventHandler<EventArgs<bool>> onLoopChanged;
        public event EventHandler<EventArgs<float>> onPlaybackSpeedChanged;

        internal PlaybackAnimation(
            JalvorixPreviewAnimation previewAnimation,
            AnimationPlaceholder placeHolder)
        {
            this.PreviewAnimation = previewAnimation;
            this.AnimationPlaceholder = placeHolder;
        }

        internal void GotToFrame(int frameIndex)
        {
            // Frame 23 of 115 gives 0.2, which is 0.4 s into a 2 s Duration.
            GoToNormalizedTime(frameIndex / (float)TotalFrames);
        }

        internal void GoToTime(float time)
        {
            if (Duration == 0) { return; }
            playbackTime = time;

            if (IsLooping)
            {
                // Wraps past the end, e.g. 2.5 % 2 = 0.5, so a looping clip never reaches the stop
                // branch.
                playbackTime = playbackTime % Duration;
            }
            else if (playbackTime >= Duration)
            {
                playbackTime = Duration;

                IsPlaying = false;
                IsStopoped = true;
                onPlaybackStop?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void GoToNormalizedTime(float normalizedTime)
        {
            GoToTime(normalizedTime * Duration);
        }

        internal void Update(float dt)
        {
            // For example, dt 0.016 at speed 2 advances 0.032 s; going through GoToTime makes
            // wrapping and stopping apply.
            if (IsPlaying && FreezePlayback == false) { GoToTime(playbackTime + dt * PlaybackSpeed); }
        }
        
        internal float GetNormalizedTime()
        {
            if (Duration == 0) { return 0; }
            // Adds the skipped lead-in back: with Duration 2 and playbackTime 1 this gives 0.5 +
            // 0.035 = 0.535.
            return (playbackTime / Duration) + SkipStartTimeNormalized;
        }

        internal float GetPlaybackTime()
        {
            return GetAnimationTime() - SKIP_START_TIME;
        }

        internal float GetNormalizedPlaybackTime()
        {
            return GetNormalizedTime() - SkipStartTimeNormalized;
        }

        internal float GetAnimationTime()
        {
            // Normalized time times Duration works out to playbackTime plus 0.07, e.g. 1.07 for
            // playbackTime 1.
            return GetNormalizedTime() * Duration;
        }

        internal void SetSpeed(float speed)
        {
            PlaybackSpeed = speed;
            onPlaybackSpeedChanged?.Invoke(this, new EventArgs<float>(speed));
        }

        internal void Play()
        {
            IsPlaying = true;
            // A clip that ran to its end restarts at 0; after Pause it resumes where it was.
            if (IsStopoped)
            {
                this.GoToNormalizedTime(0.0f);
                this.IsStopoped = false;
            }
            onPlaybackStart?.Invoke(this, EventArgs.Empty);
        }

        internal void Pause()
        {
            IsPlaying = false;
            onPlaybackPause?.Invoke(this, EventArgs.Empty);
        }

        internal void SetLoop(bool loop)
        {
            IsLooping = loop;
            onLoopChanged?.Invoke(this, new EventArgs<bool>(loop));
        }

        internal void Reset()
        {
            IsPlaying = false;
        }
    }
}
