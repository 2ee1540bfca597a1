/*
 * Works like AnchorTransform but in LateUpdate, also in edit mode, and scales target size and
 * distance by the UI scale factor.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;

namespace Jalvorix.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class UI_MaintainDistance : MonoBehaviour
    {
        public Anchor anchor;

        /// <summary>
        /// Runs after all Update calls, so a target moved this frame is followed in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!anchor.Target)
                return;

            var newX = transform.position.x;
            var newY = transform.position.y;

            // Falls back to 1 when no UIScaler instance exists. For BOTTOM with target y 50,
            // height 100, distance 10 and scale 2, y becomes 50 + 200 − 20 = 230.
            var scalefactor = UIScaler.I?.scaleFactor.Value ?? 1.0f;
            switch (anchor.side)
            {
                case AnchorLock.BOTTOM:
                    newY = anchor.Target.position.y + anchor.Target.rect.height * scalefactor - anchor.distance*scalefactor;
                    break;
                case AnchorLock.LEFT:
                    newX = anchor.Target.position.x + anchor.distance * scalefactor;
                    break;
                case AnchorLock.RIGHT:
                    newX = anchor.Target.position.x + anchor.Target.rect.width * scalefactor - anchor.distance * scalefactor;
                    break;
                case AnchorLock.TOP:
                    newY = anchor.Target.position.y + anchor.distance * scalefactor;
                    break;
            }
            transform.position = new Vector2(newX, newY);
        }
    }
}
