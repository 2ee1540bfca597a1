/*
 * Switches raycast blocking for several CanvasGroups together: on while the pointer is over this
 * object, off on exit and whenever the component is enabled, with each group set through
 * ForeachAct.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class HoverControlRaycastMultipleBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private CanvasGroup[] groups;

        private void OnEnable()
        {
            groups.ForeachAct(g => g.blocksRaycasts = false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            groups.ForeachAct(g => g.blocksRaycasts = true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            groups.ForeachAct(g => g.blocksRaycasts = false);
        }
    }
}
