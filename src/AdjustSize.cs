/*
 * Each frame copies the input field's text into hookTxt and then resizes this rect to fit it. The
 * width is the hook's width plus extraSpace, at least minWidth, and at most the room left before
 * the scroller's right side. When the field nears the left edge, the explorer panel is scrolled
 * horizontally.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class AdjustSize : MonoBehaviour
{
    InputField field;
    public RectTransform hook;
    RectTransform myTrans;
    public float minWidth = 50;
    public float extraSpace = 4;
    public Text hookTxt;
    // Start is called before the first frame update
    void Start()
    {
        field = this.GetComponentPerformance<InputField>();
        myTrans = this.GetComponentPerformance<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        hookTxt.text = field.text;
    }

    void LateUpdate()
    {
        // The scroll position is the local left edge divided by how much wider the content is than
        // the scroller.
        if (transform.position.x - myTrans.rect.width / 2.0f < 4f)
        {
            ExplorerPanel.I.scroller.horizontalNormalizedPosition = (transform.localPosition.x - myTrans.rect.width / 2.0f)/(ExplorerPanel.I.content.GetComponentPerformance<RectTransform>().rect.width - ExplorerPanel.I.scrollerRect.rect.width);
        }

        var extPush = ExplorerPanel.I.scrollerRect.transform.position.x + ExplorerPanel.I.scrollerRect.rect.width / 2 - (transform.position.x - myTrans.rect.width/2);

        // Example: hook 100 plus extraSpace 4 gives 104, above minWidth 50. With only 80 units
        // left (extPush), the width becomes 80.
        myTrans.sizeDelta = new Vector2(Mathf.Min(extPush, Mathf.Max(minWidth, hook.rect.width + extraSpace)), myTrans.sizeDelta.y);
    }

}
