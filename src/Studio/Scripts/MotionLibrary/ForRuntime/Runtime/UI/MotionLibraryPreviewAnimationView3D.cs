/*
 * 3D view that poses its character from a MotionLibraryClipPlaybackController. Whenever a clip is
 * ready, the playback time changes, the view is enabled or the model changes, it applies the
 * clip's curves at the controller's animation time and then updates the camera. Awake runs base
 * initialization before subscribing, and OnDestroy unsubscribes.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class MotionLibraryPreviewAnimationView3D : MotionLibrary3DView {
        [SerializeField] private MotionLibraryClipPlaybackController playbackController;

        protected override void Awake() {
            base.Awake();
            // Without a controller the view still initializes but never poses the character.
            if (playbackController == null) {
                Debug.LogError("MotionLibraryClipPlaybackController not assigned in GameObject", transform);
                return;
            }

            playbackController.onAnimationClipReady += PlaybackController_onAnimationClipReady;
            playbackController.onAnimationClipUpdate += PlaybackController_onAnimationClipUpdate;
        }

        private void OnDestroy() {
            if (playbackController != null) {
                playbackController.onAnimationClipReady -= PlaybackController_onAnimationClipReady;
                playbackController.onAnimationClipUpdate -= PlaybackController_onAnimationClipUpdate;
            }
        }

        protected override void OnEnable() {
            base.OnEnable();
            UpdateCharacterAnimation();
        }

        protected override void OnCharacterChanged(GameObject characterModel) {
            UpdateCharacterAnimation();
        }

        private void PlaybackController_onAnimationClipReady(object sender, EventArgs e) {
            UpdateCharacterAnimation();
        }

        private void PlaybackController_onAnimationClipUpdate(object sender, EventArgs e) {
            UpdateCharacterAnimation();
        }

        private void UpdateCharacterAnimation() {
            // Needs a character, a controller and a loaded clip; if any one is missing the call
            // does nothing.
            if (Character != null && playbackController != null && playbackController.playbackClip != null) {
                UpdateHumanPose(playbackController.playbackClip.AnimationPlaceholder,
                    playbackController.GetAnimationTime());

                UpdateCameraPosition();
            }
        }
    }
}
