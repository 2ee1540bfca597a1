/*
 * Fades a control's first child Text and first child Image between two alpha levels as the pointer
 * enters and leaves it.
 */
using NorreNix;

namespace Jalvorix.Smartsuit.Studio
{
    using global::Studio.Scripts.Definitions.Performance;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class AlphaOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public IntVariable normalAlpha, hoverAlpha;

        private Text childText;
        private Image childImage;


        /// <summary>
        /// The children are looked up once here. Either one may be absent and is then skipped.
        /// </summary>
        void Start()
        {
            childText = this.GetComponentInChildrenPerformance<Text>();
            childImage = this.GetComponentInChildrenPerformance<Image>();
        }

        /// <summary>
        /// Alpha is kept on a 0–255 scale and divided by 255, so a hoverAlpha of 128 gives about
        /// 0.50. RGB is forced to white, which replaces any tint on the child.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (childText)
                childText.color = new Color(1, 1, 1, hoverAlpha.Value / 255.0f);

            if (childImage)
                childImage.color = new Color(1, 1, 1, hoverAlpha.Value / 255.0f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (childText)
                childText.color = new Color(1, 1, 1, normalAlpha.Value / 255.0f);

            if (childImage)
                childImage.color = new Color(1, 1, 1, normalAlpha.Value / 255.0f);
        }
    }
}
