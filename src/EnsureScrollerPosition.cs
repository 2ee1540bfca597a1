/*
 * After each frame's updates, clamps the ScrollRect's vertical normalized position to the range 0
 * to 1, pulling back any value past either end.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class EnsureScrollerPosition : MonoBehaviour
{
    ScrollRect scroller;

    void Start()
    {
        scroller = this.GetComponentPerformance<ScrollRect>();
    }

    void LateUpdate()
    {
        if (scroller.verticalNormalizedPosition < 0)
        {
            scroller.verticalNormalizedPosition = 0;
        }

        if (scroller.verticalNormalizedPosition > 1)
        {
            scroller.verticalNormalizedPosition = 1;
        }
    }
}
