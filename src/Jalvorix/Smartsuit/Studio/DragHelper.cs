/*
 * Turns pointer drags on its UI element into view rotation through the panel's dimension helper,
 * and while the pointer hovers over the element it asks the mouse manager for the orbit cursor
 * every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio {
    public class DragHelper : MonoBehaviour, IDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public BodyDimensionsPanel panel;

        bool hovering = false;
        
        // Update is called once per frame
        void Update () {
		if (hovering)
        {
            MouseManager.I.SetOrbitIcon();
        }
        
        }

        public void OnDrag(PointerEventData eventData)
        {
            panel.helper.RotateDrag(eventData);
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
