/*
 * Shows a MotionLibrary3DView's render texture in a RawImage and turns mouse drags over it into
 * camera orbit. OnDrag only sets a flag; Update reads the mouse each frame while the flag is set
 * and passes the clamped delta to the 3D view.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    [Serializable]
    public class MotionLibraryClip2DView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler {
        public float MouseDragSpeed = 1f;
        [SerializeField] protected MotionLibrary3DView view3D;
        [SerializeField] private RawImage rawImage;
        private Vector3 _lastMousePosition = Vector2.zero;

        protected bool isMouseDraging { get; private set; }
        protected bool isPointerEnter { get; private set; }

        protected static float MAX_MOUSE_DRAG_DT = 20f;
        protected virtual void Start() {
            if (view3D == null) {
                Debug.LogError("No MotionLibrary3DView assigned to MotionLibraryClip2DView", transform);
                return;
            }

            // Rebinds the image whenever the 3D view resizes its render target.
            rawImage.texture = view3D.renderTexture;
            view3D.onRenderTargetChanged += View3D_onRenderTargetChanged;
        }

        protected virtual void Update() {
            if (isMouseDraging) {
                // Calculate if it is faster
                var mouseDragDt = (Input.mousePosition - _lastMousePosition) * MouseDragSpeed;
                // Caps the per-frame step at MAX_MOUSE_DRAG_DT: a delta of (30, 40) at speed 1 has
                // length 50 and becomes (12, 16).
                if (mouseDragDt.magnitude > MAX_MOUSE_DRAG_DT) {
                    mouseDragDt = mouseDragDt.normalized * MAX_MOUSE_DRAG_DT;
                }

                // Vertical mouse movement becomes pitch, negated, and horizontal movement becomes
                // yaw, so (12, 16) turns into (-16, 12, 0).
                mouseDragDt = new Vector3(-mouseDragDt.y, mouseDragDt.x, 0f);

                view3D?.RotateCameraAroundPivot(mouseDragDt);
                _lastMousePosition = Input.mousePosition;

                MouseManager.I?.SetOrbitIcon();
            }
        }

        protected virtual void OnDestroy() {
            view3D.onRenderTargetChanged -= View3D_onRenderTargetChanged;
        }

        private void View3D_onRenderTargetChanged(object sender, EventArgs e) {
            rawImage.texture = view3D.renderTexture;
        }

        private void OnDisable() {
            // Clears the drag flag so a drag cut short by disabling does not keep rotating once
            // re-enabled.
            isMouseDraging = false;
        }

        public virtual void OnDrag(PointerEventData eventData) {
            isMouseDraging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData) {
            isMouseDraging = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) {
            isPointerEnter = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData) {
            isPointerEnter = false;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) {
            // Seeds the last position so the first drag frame does not jump from a stale position.
            _lastMousePosition = Input.mousePosition;
        }
    }
}
