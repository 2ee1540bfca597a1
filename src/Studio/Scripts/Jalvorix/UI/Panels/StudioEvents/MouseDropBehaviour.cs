/*
 * Forwards a drop on this object to _onDrop with the pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MouseDropBehaviour : MonoBehaviour, IDropHandler
    {
        public MouseEvent _onDrop;

        public void OnDrop(PointerEventData eventData)
        {
            _onDrop.Invoke(eventData);
        }
    }
}
