/*
 * Preview view that plays the clip while the pointer hovers over it, and pauses and hides the 3D
 * view when the pointer leaves. If a drag is still going on when the pointer leaves, the end of
 * the drag does this instead.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  internal class MotionLibraryPlaybackClip2DView : MotionLibraryClip2DView {
    [SerializeField] protected MotionLibraryClipPlaybackController playbackController;
    public bool autoPlayPauseOnMouseEnterExit = true;

    protected override void Start() {
      base.Start();
      playbackController.onAnimationClipReady += PlaybackController_onAnimationClipReady;
    }

    protected override void OnDestroy() {
      base.OnDestroy();
      playbackController.onAnimationClipReady -= PlaybackController_onAnimationClipReady;
    }

    /// <summary>
    /// A new clip refreshes the camera frame and puts the model back at the container origin.
    /// </summary>
    private void PlaybackController_onAnimationClipReady(object sender, EventArgs e) {
      view3D.UpdateCameraFrameOnce();
      view3D.ResetCharacter();
    }

    public override void OnPointerEnter(PointerEventData eventData) {
      base.OnPointerEnter(eventData);
      // Hovering starts playback only when no left or right mouse button is held, so entering
      // during a drag starts nothing.
      if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1) && autoPlayPauseOnMouseEnterExit) {
        view3D.ToggleActive(true);
        playbackController.Play();
      }
    }

    public override void OnPointerExit(PointerEventData eventData) {
      base.OnPointerExit(eventData);
      if (!isMouseDraging && autoPlayPauseOnMouseEnterExit) {
        DisablePlayback();
      }
    }


    public override void OnEndDrag(PointerEventData eventData) {
      base.OnEndDrag(eventData);
      if (!isPointerEnter && autoPlayPauseOnMouseEnterExit) {
        DisablePlayback();
      }
    }

    private void DisablePlayback() {
      playbackController.Pause();
      view3D.ToggleActive(false);
    }
  }
}
