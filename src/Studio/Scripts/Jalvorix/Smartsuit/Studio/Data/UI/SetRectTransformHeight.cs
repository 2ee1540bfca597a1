/*
 * Sets this RectTransform's height and keeps its width. When maximumHeight is assigned, its
 * sizeDelta.y caps the height.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public class SetRectTransformHeight : MonoBehaviour
    {
        public RectTransform maximumHeight;

        public void Set(float height)
        {
            float realHeight = height;
            if (maximumHeight)
            {
                // For example, a maximum of 300 turns a height of 450 into 300, while 120 stays
                // 120.
                realHeight = Mathf.Min(maximumHeight.sizeDelta.y, height);
            }
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, realHeight);
        }
    }
}
