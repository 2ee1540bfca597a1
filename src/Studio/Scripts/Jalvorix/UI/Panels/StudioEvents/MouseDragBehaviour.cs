/*
 * Forwards begin, drag and end pointer callbacks to three inspector events, passing the
 * PointerEventData as its BaseEventData base.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MouseDragBehaviour : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField]
        private MouseEvent 
            _onDragBegin,
            _onDrag,
            _onDragEnd;

        public void OnDrag(PointerEventData eventData)
        {
            _onDrag.Invoke(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _onDragBegin.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _onDragEnd.Invoke(eventData);
        }
    }

    /// <summary>
    /// Serializable event taking BaseEventData, shared by the mouse forwarding behaviours so any
    /// pointer event can be passed on.
    /// </summary>
    [System.Serializable]
    public class MouseEvent : UnityEvent<BaseEventData>
    {
        
    }

}
