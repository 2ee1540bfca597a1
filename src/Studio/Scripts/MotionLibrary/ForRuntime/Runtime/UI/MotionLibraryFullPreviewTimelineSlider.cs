/*
 * Links a timeline slider to a clip playback controller in both directions. Controller update
 * events move the slider to the normalized playback time and label the optional tooltip with
 * seconds. Pressing or dragging seeks the controller to the slider's value and freezes playback,
 * and releasing unfreezes it. Handlers are added in Awake and removed in OnDestroy, and both are
 * guarded by the same null check on the controller.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    [RequireComponent(typeof(Slider))]
    public class MotionLibraryFullPreviewTimelineSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
        IDragHandler {
        [SerializeField]
        private MotionLibraryClipPlaybackController playbackController;
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private Tooltip tooltip;

        private void Awake() {
            // With no controller assigned, nothing is subscribed. The pointer handlers still
            // dereference playbackController, though, so the controller must be set for this
            // component to work.
            if (playbackController == null) {
                Debug.LogError("Unassigned MotionLibraryClipPlaybackController for MotionLibraryFullPreviewTimelineSlider", transform);
                return;
            }
            playbackController.onAnimationClipReady += PlaybackController_onAnimationClipReady;
            playbackController.onAnimationClipUpdate += PlaybackController_onAnimationClipUpdate;
        }
        private void OnDestroy() {
            if (playbackController == null) {
                return;
            }
            playbackController.onAnimationClipReady -= PlaybackController_onAnimationClipReady;
            playbackController.onAnimationClipUpdate -= PlaybackController_onAnimationClipUpdate;
        }

        private void PlaybackController_onAnimationClipUpdate(object sender, EventArgs e) {
            slider.value = playbackController.GetNormalizedPlaybackTime();
            if (tooltip != null) {
                // Formats to one decimal, for example 3.14159 becomes "3.1 s".
                tooltip.tip = $"{playbackController.GetPlaybackTime().ToString("0.0")} s";
            }
        }

        private void PlaybackController_onAnimationClipReady(object sender, EventArgs e) {
            return;
        }

        public void OnPointerUp(PointerEventData eventData) {
            // Releases the freeze set while pressing or dragging, and unlocks the tooltip so it
            // can hide again.
            playbackController.Freeze(false);
            if (tooltip != null) {
                tooltip.lockOn = false;
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            // Seeks before locking the tooltip, so playback jumps to the pressed point right away.
            SetClipTimeToSlider();
            if (tooltip != null) {
                tooltip.lockOn = true;
            }
        }

        public void OnDrag(PointerEventData eventData) {
            SetClipTimeToSlider();
        }

        /// <summary>
        /// Freeze(true) holds the clip at the chosen time until OnPointerUp releases it. Dragging
        /// repeats the seek on each drag event.
        /// </summary>
        private void SetClipTimeToSlider() {
            playbackController.GoToNormalizedTime(slider.value);
            playbackController.Freeze(true);
        }
    }
}
