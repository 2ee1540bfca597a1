/*
 * Anchored hook that can return to its starting local position each frame. When withinView is set,
 * it nudges itself back onto the screen by the amount its corners stick out.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.Hooks
{
    public class FloatingPanelHookAnchoredSimple : FloatingPanelHookAnchored
    {
        public bool withinView;
        public bool preferOriginalPosition;
        public Vector3 _originalHookPosition;
        
        protected override void HookStarted()
        {
            // Captured once at start as the resting place that preferOriginalPosition returns to.
            _originalHookPosition = hookTransform.localPosition;
            Debug.Log($"Hook original local position : {hookTransform.localPosition}");
        }

        protected override void UpdateHookPosition()
        {
            // Resetting first lets the hook spring back to its original place once the screen has
            // room again, instead of staying where the last correction left it.
            if (preferOriginalPosition)
            {
                hookTransform.localPosition = _originalHookPosition;
            }

            if (!withinView)
            {
                return;
            }
            
            Vector3 position = Vector3.zero;

            var corners = new Vector3[4];
            // Unity fills the corners as bottom-left, top-left, top-right, bottom-right, which is
            // the order the helpers below index.
            hookTransform.GetWorldCorners(corners);

            var bl = BottomLeft(corners);
            // Example: a bottom-left x of -30 gives an offset of +30, moving the hook right until
            // its left edge sits at 0.
            if (bl.y < 0)
            {
                position.y = -bl.y;
            }

            if (bl.x < 0)
            {
                position.x = -bl.x;
            }

            var tr = TopRight(corners);
            // The top and right checks come after bottom and left, so when the hook overflows both
            // ends of an axis, the top or right correction wins.
            if (tr.y > Screen.height)
            {
                position.y = Screen.height - tr.y;
            }

            if (tr.x > Screen.width)
            {
                position.x = Screen.width - tr.x;
            }

            hookTransform.localPosition += position;
        }

        private static Vector3 BottomLeft(System.Collections.Generic.IReadOnlyList<Vector3> corners)
        {
            return corners[0];
        }

        private static Vector3 TopLeft(System.Collections.Generic.IReadOnlyList<Vector3> corners)
        {
            return corners[1];
        }

        private static Vector3 TopRight(System.Collections.Generic.IReadOnlyList<Vector3> corners)
        {
            return corners[2];
        }

        private static Vector3 BottomRight(System.Collections.Generic.IReadOnlyList<Vector3> corners)
        {
            return corners[3];
        }
    }
}
