/*
 * Keeps this RectTransform as wide as regionRect but never narrower than minWidth, leaving its
 * height alone; for example, a region 40 wide with minWidth 120 gives 120.
 */
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

public class RegionActionsContainer : MonoBehaviour {

    public float minWidth;

    public RectTransform regionRect;

    private RectTransform myTrans;
	// Use this for initialization
	void Start () {

        myTrans = this.GetComponentPerformance<RectTransform>();
    }

    /// <summary>
    /// LateUpdate runs after every Update, so it reads widths changed earlier in the same frame.
    /// </summary>
    void LateUpdate()
    {
        float newWidth = Mathf.Max(regionRect.rect.width, minWidth);

        myTrans.sizeDelta = new Vector2(newWidth, myTrans.sizeDelta.y);
    }
}
