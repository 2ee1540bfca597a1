/*
 * Replaces a ContentSizeFitter, which Start disables, by setting this RectTransform's height each
 * LateUpdate to the sum of its direct children's heights, keeping the width. Children 20 and 30
 * units tall give a height of 50, with no spacing or padding added.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class ContentSizeFitterForced : MonoBehaviour
{
    private RectTransform rectTrans;

    // Start is called before the first frame update
    private void Start()
    {
        rectTrans = this.GetComponentPerformance<RectTransform>();
        var contSize = this.GetComponentPerformance<ContentSizeFitter>();
        contSize.enabled = false;
    }

    private void LateUpdate()
    {
        float heightSum = 0;
        for (var i = 0; i < rectTrans.childCount; i++)
        {
            // The cast throws InvalidCastException if a child has a plain Transform rather than a
            // RectTransform.
            var child = (RectTransform)rectTrans.GetChild(i);
            heightSum += child.rect.height;
        }

        rectTrans.sizeDelta = new Vector2(
            rectTrans.sizeDelta.x,
            heightSum
        );
    }
}
