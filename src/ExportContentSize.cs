/*
 * After layout each frame, sets this RectTransform's width to the widest export row hook, keeping
 * its height.
 */
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

public class ExportContentSize : MonoBehaviour
{
    RectTransform myTrans;

    void Start()
    {
        myTrans = this.GetComponentPerformance<RectTransform>();
    }

    void LateUpdate()
    {
        myTrans.sizeDelta = new Vector2(ExportRowSize.Width, myTrans.sizeDelta.y);
    }
}
