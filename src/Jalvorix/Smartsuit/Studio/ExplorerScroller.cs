/*
 * Passes right-button releases over this area to the first entry of ExplorerRow.rows, whose own
 * OnPointerUp then handles the event; pointer-down does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExplorerScroller : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
                ExplorerRow.rows[0].OnPointerUp(eventData);
        }
    }
}
