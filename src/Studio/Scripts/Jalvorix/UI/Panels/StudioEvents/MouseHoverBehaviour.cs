/*
 * Forwards pointer enter and exit on this object to two inspector events, with the pointer event
 * data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MouseHoverBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private MouseEvent 
            _onPointerEnter,
            _onPointerExit;

        public void OnPointerEnter(PointerEventData eventData)
        {
            _onPointerEnter.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _onPointerExit.Invoke(eventData);
        }
    }
}
