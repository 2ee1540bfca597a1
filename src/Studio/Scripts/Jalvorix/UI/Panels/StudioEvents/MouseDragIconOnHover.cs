/*
 * Tracks whether the pointer is over this object and calls MouseManager.I.SetHorizontalGrab on
 * every frame while it is; the calls stop once the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MouseDragIconOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private bool hovering;
        
        private void Update()
        {
            if (hovering)
            {
                MouseManager.I.SetHorizontalGrab();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovering = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovering = false;
        }
    }
}
