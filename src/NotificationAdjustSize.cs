using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

public class NotificationAdjustSize : MonoBehaviour
{
    public RectTransform driver;
    private RectTransform myTrans;

    public float extraWidth;

    // Start is called before the first frame update
    void Start()
    {
        myTrans = this.GetComponentPerformance<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void LateUpdate()
    {
        // Width reaches the driver's right edge plus extraWidth, e.g. x 10, width 120, extra 8
        // gives 138.
        float width = driver.localPosition.x + driver.rect.width + extraWidth;
        myTrans.sizeDelta = new Vector2(width, myTrans.sizeDelta.y);
    }
}
