/*
 * After each frame's updates, shifts this element horizontally so its edges stay inside the
 * container's. The container must be assigned.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class UI_StayWithin : MonoBehaviour
    {
        public RectTransform container; 

        private RectTransform myTrans;
        private void Start()
        {
            myTrans = this.GetComponentPerformance<RectTransform>();
        }

        void LateUpdate()
        {
            // rect.x is the left edge's offset from the pivot.
            var contLeft = container.transform.position.x + (container.rect.x);
            var contRight = container.transform.position.x + (container.rect.x) + container.rect.width;

            var myLeft = myTrans.position.x + (myTrans.rect.x);
            var myRight = myTrans.position.x + (myTrans.rect.x) + myTrans.rect.width;

            var diff = 0f;
            if (myLeft < contLeft)
            {
                diff = contLeft - myLeft;
            }
            // This is checked after the left edge, so an element wider than the container ends
            // right-aligned. For example, with a container from 0 to 100, an element from 90 to
            // 130 moves by −30.
            if (myRight > contRight)
            {
                diff = contRight - myRight;
            }

            if (diff != 0)
                myTrans.position = myTrans.position + new Vector3(diff,0,0);
        }
    }
}
