/*
 * Builds a drag sequence from pointer down and up. Pointer down raises OnPointerDownHandler and
 * then OnBeginDragHandler. Every Update while held raises OnDragHandler with a new event whose
 * delta is the mouse movement since the last frame, and pointer up raises OnEndDragHandler. The
 * interface drag callbacks stay empty, so dragging is driven from Update. Only delta is filled in,
 * and that is what ZoomRegion's drag handlers read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    public class ZoomHandler : StudioBehavior, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        [System.Serializable]
        public class HandlerDel : UnityEvent<PointerEventData>
        {
        }
        public HandlerDel OnBeginDragHandler;
        public HandlerDel OnDragHandler;
        public HandlerDel OnEndDragHandler;
        public HandlerDel OnPointerDownHandler;
        private Vector3 previousPos;
        private bool dragging;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Debug.Log("Dragging initiated");
            dragging = true;
            previousPos = Input.mousePosition;
            OnPointerDownHandler.Invoke(eventData);
            OnBeginDragHandler.Invoke(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
            OnEndDragHandler.Invoke(eventData);
        }

        void Update()
        {
            if (dragging)
            {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.delta = Input.mousePosition - previousPos;
                previousPos = Input.mousePosition;
                OnDragHandler.Invoke(pointerEventData);
            }
        }

    }
}
