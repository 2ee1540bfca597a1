/*
 * Also runs in edit mode. Sets this RectTransform's height to the container's height while that
 * stays under MaxHeight; at MaxHeight or above, the last value set is kept. For example, a
 * container of 300 gives 300, and a later 500 leaves it at 300.
 */
using UnityEngine;
using UnityEngine.UI;

using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class FitScroller : MonoBehaviour {


	public int MaxHeight = 400;

	public RectTransform container;

    RectTransform myRect;
	// Use this for initialization
	void Start () {
        myRect = this.GetComponentPerformance<RectTransform>();
    }
	
	// Update is called once per frame
	void Update () {

        if (container.rect.height < MaxHeight)
        {
            myRect.sizeDelta = new Vector2(myRect.sizeDelta.x, container.rect.height);

        }
	}
}
