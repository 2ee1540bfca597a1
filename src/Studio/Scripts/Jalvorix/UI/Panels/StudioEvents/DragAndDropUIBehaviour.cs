/*
 * Lets a UI element be dragged as a half-transparent copy and dropped on a target found by
 * raycasting under the mouse. OnBeginDrag clones the element under the nearest parent Canvas.
 * OnDrag moves the copy, mirrors the source's active children onto it and asks the target under
 * the pointer to prepare. OnEndDrag hands the source to that target and destroys the copy. The
 * _dragging flag ties the three together, so move and end do nothing unless a begin was accepted,
 * and the two static events tell listeners such as DropBehaviour which object started or ended a
 * drag.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Valuables;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class DragAndDropUIBehaviour : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Shared by all instances: listeners hear about a drag start from any draggable, with the
        /// dragged source object as argument.
        /// </summary>
        public static readonly UnityEventObject OnDragStartWithSource = new UnityEventObject();

        public static readonly UnityEventObject OnDragEndWithSource = new UnityEventObject();

        /// <summary>
        /// Raised each drag frame with the accepting target's object, or null when nothing under
        /// the pointer accepts the source.
        /// </summary>
        public UnityEventObject OnDragUpdate;

        /// <summary>
        /// Raised once on release with the object of the target that received the drop, or null
        /// when there was none.
        /// </summary>
        public UnityEventObject OnDragFinished;

        /// <summary>
        /// Translucent copy that follows the pointer; it exists only between an accepted begin and
        /// the end.
        /// </summary>
        private Transform _clone;

        /// <summary>
        /// Pointer position minus element position at grab time, so the copy keeps the grab point
        /// under the cursor. For example, mouse (100,50) and element (90,40) give (10,10), and a
        /// mouse at (120,60) then puts the copy at (110,50).
        /// </summary>
        private Vector3 _offset;

        private RectTransform _trans;

        private bool _dragging;

        private void Start()
        {
            _trans = this.GetComponentPerformance<RectTransform>();
            _dragging = false;
        }

        public void OnBeginDrag(BaseEventData eventData)
        {
            // The as cast yields null for non-pointer data, but the pointer overloads read
            // Input.mousePosition rather than the event data, so the outcome does not change.
            OnBeginDrag(eventData as PointerEventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A missing IControlDrag gives null, which is not equal to false, so elements without
            // one can be dragged; only an explicit IsDraggable of false refuses the drag.
            if (this.GetComponentInParentPerformance<IControlDrag>()?.IsDraggable == false) return;

            OnDragStartWithSource.Invoke(gameObject);

            _dragging = true;

            _offset = Input.mousePosition - transform.position;
            _clone = Instantiate(gameObject).transform;

            var canvasGroup = _clone.gameObject.GetComponent<CanvasGroup>();
            // Reuses a group already on the clone, otherwise adds one, so the settings below can
            // be applied.
            if (!canvasGroup)
                canvasGroup = _clone.gameObject.AddComponent<CanvasGroup>();

            _clone.transform
                  .SetParent(this.GetComponentInParentPerformance<Canvas>().transform);

            // The copy must not block raycasts, or GetHit would hit the copy itself instead of the
            // drop target beneath it.
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            canvasGroup.alpha = 0.5f;

            _clone.position = Input.mousePosition - _offset;

            var cloneRectTransform = _clone.GetComponentPerformance<RectTransform>();
            // Anchors and size are taken from the source so the copy keeps the source's width and
            // height under its new Canvas parent.
            cloneRectTransform.anchorMin = _trans.position;
            cloneRectTransform.anchorMax = _trans.position;
            cloneRectTransform.sizeDelta = new Vector2(_trans.rect.width, _trans.rect.height);
        }

        public void OnEndDrag(BaseEventData eventData)
        {
            OnEndDrag(eventData as PointerEventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_dragging) return;

            // Listeners hear the end before the drop is resolved and before the copy is destroyed.
            OnDragEndWithSource.Invoke(gameObject);

            _dragging = false;

            var handler = GetHit();
            handler?.HandleDrop(gameObject);
            OnDragFinished.Invoke(handler != null ? handler.gameObject : null);

            Destroy(_clone.gameObject);
        }

        public void OnDrag(BaseEventData eventData)
        {
            OnDrag(eventData as PointerEventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragging) return;
            _clone.gameObject.SetActive(true);

            _clone.position = Input.mousePosition - _offset;

            // Both hierarchies are read the same way and the loop indexes the source list with the
            // copy's index, so this relies on the copy having the same structure as the source; it
            // keeps children shown or hidden during the drag in step on the copy.
            var cloneHierarchy = new List<Transform>(new HierarchyEnumerator(_clone, new List<Transform>(), 0, false));
            var myHierarch     = new List<Transform>(new HierarchyEnumerator(transform, new List<Transform>(), 0, false));

            for (var i = 0; i < cloneHierarchy.Count; i++)
                cloneHierarchy[i].gameObject.SetActive(myHierarch[i].gameObject.activeSelf);

            var handler = GetHit();

            Debug.Log(handler?.gameObject.name ?? "nothing found");
            // Only a target that passed AllowDrop is asked to prepare; with no target,
            // OnDragUpdate still fires, with null.
            handler?.PrepareForDrop(gameObject);
            OnDragUpdate.Invoke(handler != null ? handler.gameObject : null);
        }

        private IHandleDrop GetHit()
        {
            // Builds its own pointer event at the current mouse position instead of using the drag
            // event's data.
            var m_pointerEventData = new PointerEventData(EventSystem.current)
            {
                position  = Input.mousePosition,
                pointerId = -1
            };

            var raycastResults = new System.Collections.Generic.List<RaycastResult>();

            EventSystem.current.RaycastAll(m_pointerEventData, raycastResults);

            // Nothing under the pointer means no target.
            if (raycastResults.Count <= 0)
                return null;

            Debug.Log($"Evaluating: {raycastResults[0].gameObject.name}");

            // Only the topmost raycast result is checked; its nearest IHandleDrop in the parent
            // chain decides, and it is returned only if it accepts this source.
            var dropHandler = raycastResults[0].gameObject.GetComponentInParentPerformance<IHandleDrop>();
            Debug.Log($"Evaluating drophandler: {(dropHandler != null)}  && {dropHandler?.AllowDrop(gameObject)}");

            return dropHandler != null && dropHandler.AllowDrop(gameObject) ? dropHandler : null;
        }
    }
}
