/*
 * Lets a CanvasGroup block raycasts only while the pointer is over this object, and turns blocking
 * off whenever the component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class HoverControlRaycastBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private CanvasGroup group;

        private void OnEnable()
        {
            // Without an assigned group, the first CanvasGroup found on this object or its
            // children is used.
            if (!group)
                group = GetComponentInChildren<CanvasGroup>();

            group.blocksRaycasts = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            group.blocksRaycasts = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            group.blocksRaycasts = false;
        }
    }
}
