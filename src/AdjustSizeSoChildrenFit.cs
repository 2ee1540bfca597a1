/*
 * Watches this RectTransform and, when its height comes within a threshold of its children's
 * combined height, toggles the layout group off and on so it rebuilds. The combined height is the
 * sum of the child rect heights plus spacing and top and bottom padding, recomputed every
 * LateUpdate. The comparison only runs on frames where the rect height, that total or the
 * threshold differs from the previous frame.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class AdjustSizeSoChildrenFit : MonoBehaviour
{
    private HorizontalOrVerticalLayoutGroup group => this.GetComponentPerformance<HorizontalOrVerticalLayoutGroup>();
    private RectTransform trans;
    
    private float rectHeightPrev = 0f;
    private float thresholdPrev = 1f;
    private float totalChildHeightPrev = 0f;

    [SerializeField]
    private float thresshold = 4f;

    void Start()
    {
        trans = this.GetComponentPerformance<RectTransform>();
        // Without a layout group the component disables itself, but Start still records the
        // starting height below.
        if (!group)
        {
            enabled = false;
        }

        rectHeightPrev = trans.rect.height; 
        thresholdPrev = thresshold;
        totalChildHeightPrev = 0f;
    }


    void LateUpdate()
    {
        float totalChildHeight = 0f;
        if (trans.childCount > 0)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                totalChildHeight += trans.GetChild(i).GetComponentPerformance<RectTransform>().rect.height;
            }

            // With three children and spacing 5 there are two gaps, adding 10; with no children
            // the total stays 0.
            totalChildHeight += (trans.childCount - 1) * group.spacing;

            totalChildHeight += group.padding.top + group.padding.bottom;
        }
        
        if (rectHeightPrev != trans.rect.height
            || totalChildHeightPrev != totalChildHeight
            || thresholdPrev != thresshold)
        {
            if (Mathf.Abs(trans.rect.height - totalChildHeight) < thresshold)
            {
                // Switching the group off and back on forces it to lay its children out again.
                group.enabled = false;
                group.enabled = true;
            }
        }
        

        rectHeightPrev = trans.rect.height;
        thresholdPrev = thresshold;
        totalChildHeightPrev = totalChildHeight;
    }
}
