/*
 * Each frame, moves this UI element along one axis relative to its anchor target, leaving the
 * other axis alone and skipping frames without a target.
 */
using UnityEngine;

namespace Jalvorix.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class AnchorTransform : MonoBehaviour
    {
        public Anchor anchor;

        private RectTransform myTrans;

        private void Start()
        {
            myTrans = (RectTransform) transform;
        }

        private void Update()
        {
            if (!anchor.Target)
                return;

            var newX = transform.position.x;
            var newY = transform.position.y;

            switch (anchor.side)
            {
                // BOTTOM and RIGHT measure from the far edge. RIGHT with target x 100, width 50
                // and distance 10 gives x 140, while LEFT would give 110.
                case AnchorLock.BOTTOM:
                    newY = anchor.Target.position.y + anchor.Target.rect.height - anchor.distance;
                    break;
                case AnchorLock.LEFT:
                    newX = anchor.Target.position.x + anchor.distance;
                    break;
                case AnchorLock.RIGHT:
                    newX = anchor.Target.position.x + anchor.Target.rect.width - anchor.distance;
                    break;
                case AnchorLock.TOP:
                    newY = anchor.Target.position.y + anchor.distance;
                    break;
            }

            // Assigning a Vector2 sets z to 0.
            transform.position = new Vector2(newX, newY);
        }
    }
}
