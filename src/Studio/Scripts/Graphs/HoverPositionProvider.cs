/*
 * Tracks the mouse against this RectTransform each frame and raises start, position, normalized
 * position and end events. Start moves the pivot to the bottom-left corner, so rect.position is
 * that corner. While hovering, onHoverStart fires on the frame the pointer enters, ahead of the
 * position events. Every hovered frame then fires onHover and onHoverNormalized. onHoverEnd fires
 * once on the frame the pointer leaves.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Graphs
{
    public class HoverPositionProvider : MonoBehaviour
    {
        private RectTransform rect;
        [SerializeField]
        private UnityEventVector2 onHover;
        [SerializeField]
        private UnityEventVector2 onHoverNormalized;
        [SerializeField]
        private UnityEvent onHoverEnd;
        [SerializeField]
        private UnityEvent onHoverStart;

        private bool _hovering;
        
        void Start(){
            rect = this.GetComponentPerformance<RectTransform>();
            rect.pivot = Vector2.zero;
        }

        void LateUpdate(){
            var mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            var lastHover = _hovering;
            // The previous frame's state is kept so entry and exit can be detected as changes.
            _hovering = RectTransformUtility.RectangleContainsScreenPoint(rect, mousePosition);
            if (!_hovering && lastHover){
                onHoverEnd.Invoke();
                return;
            }

            // Position events are raised only while the cursor is over the rect.
            if (!_hovering){
                return;
            }

            // This fires once on entry.
            if (!lastHover){
                onHoverStart.Invoke();
            }

            // This is the screen point minus the world position of the corner. The two line up in
            // pixels only when the canvas puts world units at screen pixels, as a screen-space
            // overlay canvas does.
            var hoverPosition = new Vector2(
               mousePosition.x-rect.position.x, 
               mousePosition.y-rect.position.y);
            
            onHover.Invoke(hoverPosition);
            // Example: a 300x100 rect with offset (150, 25) gives (0.5, 0.25).
            var normalizedHover = new Vector2(hoverPosition.x/rect.rect.width, hoverPosition.y/rect.rect.height);
            onHoverNormalized.Invoke(normalizedHover);
        }
    }

    [System.Serializable]
    public class UnityEventVector2 : UnityEvent<Vector2>
    {
    }
}
