/*
 * Each LateUpdate, moves this object so it sits a fixed distance beyond one side of a target
 * RectTransform. The target, side and distance all come from the Anchor. It also runs in edit
 * mode, so the placement shows without entering play mode.
 */
using System.Collections.Generic;
using Jalvorix.UI;
using UnityEngine;

namespace DefaultNamespace
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class MaintainDistanceFromEdges : MonoBehaviour
    {

        public Anchor anchor;

        public RectTransform Target
        {
            get => anchor.Target;
            set => anchor.Target = value;
        }
        
        
        
        /// <summary>
        /// Only the axis matching the chosen side is moved; the other keeps its current world
        /// value.
        /// </summary>
        private void LateUpdate()
        {
            if (!Target) return;

            var position = transform.position;
            float x = position.x, y = position.y;

            // Unity fills the corners in world space as bottom-left, top-left, top-right,
            // bottom-right, which the helper accessors below rely on.
            var corners = new Vector3[4];
            Target.GetWorldCorners(corners);

            // BOTTOM and RIGHT subtract the distance, pushing the object outward past those edges.
            // LEFT and TOP add it. Any other side value leaves the position unchanged.
            switch (anchor.side)
            {
                case AnchorLock.BOTTOM: y = BottomLeft(corners).y - anchor.distance; break;
                case AnchorLock.LEFT: x = BottomLeft(corners).x + anchor.distance; break;
                case AnchorLock.RIGHT: x = TopRight(corners).x - anchor.distance; break;
                case AnchorLock.TOP: y = TopRight(corners).y + anchor.distance; break;
            }

            // Assigning a Vector2 sets the world z to 0.
            transform.position = new Vector2(x, y);

        }
        

        private static Vector3 BottomLeft(IReadOnlyList<Vector3> corners) => corners[0];
        private static Vector3 TopLeft(IReadOnlyList<Vector3> corners) => corners[1];
        private static Vector3 TopRight(IReadOnlyList<Vector3> corners) => corners[2];
        private static Vector3 BottomRight(IReadOnlyList<Vector3> corners) => corners[3];
    }
}
