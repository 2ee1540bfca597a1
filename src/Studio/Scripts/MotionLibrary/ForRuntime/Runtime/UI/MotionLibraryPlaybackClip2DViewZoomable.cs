/*
 * Adds scroll-wheel zoom to the playback preview, passing the vertical scroll delta to the 3D
 * view's camera.
 */
using UnityEngine.EventSystems;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  internal class MotionLibraryPlaybackClip2DViewZoomable : MotionLibraryPlaybackClip2DView, IScrollHandler {
    public void OnScroll(PointerEventData eventData) {
      view3D.ZoomCamera(eventData.scrollDelta.y);
    }
  }
}
