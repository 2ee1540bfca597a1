using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Here to be used in Inspector mode
    /// </summary>
    [ExecuteInEditMode]
    public class PerformancePointsHelper : MonoBehaviour
    {
        /// <summary>
        /// Condensed contact points, must be correlated with Model JSON
        /// </summary>
        public SensorBodyModel.ContactPoint[] contactPoints;

        public int MoveToLast = 0;

        private void Start()
        {
        }

        void OnDrawGizmos()
        {
            // We know we aren't in Play mode now.
            if (!Application.isPlaying)
            {
                // Do some drawing.
                if (contactPoints == null)
                {
                    return;
                }

                Gizmos.color = Color.blue;
                for (int i = 0; i < contactPoints.Length; i++)
                {
                    // Unlike ContactPointHelper, the radius is drawn as stored, without the bone's
                    // scale, and every sphere is blue.
                    Gizmos.DrawSphere(contactPoints[i].WorldPoint(),contactPoints[i].radius);
                }
            }
        }

        /// <summary>
        /// Moves a point to last point on array
        /// this is IMPORTANT, because joint data will mess if not in order
        /// </summary>
        [ContextMenu("Move to Last")]
        public void MoveLast()
        {
            // Indices outside 0 to Length - 1 only log an error and leave the array unchanged; a
            // null array throws.
            if (MoveToLast >= 0 && MoveToLast < contactPoints.Length)
            {
                var points = new List<SensorBodyModel.ContactPoint>();
                for (int i = 0; i < contactPoints.Length; i++)
                {
                    if (i != MoveToLast)
                    {
                        points.Add(contactPoints[i]);
                    }
                }

                // The chosen point goes last and the others keep their order; with MoveToLast 0, A
                // B C becomes B C A.
                points.Add(contactPoints[MoveToLast]);
                contactPoints =  points.ToArray();
            }
            else
            {
                Debug.LogError("Out of range");
            }
        }
      

        public SensorBodyModel.ContactPoint[] CopyContactPoints()
        {
            var copy = new SensorBodyModel.ContactPoint[contactPoints.Length];
            // The copy is a new array, so resizing or reordering contactPoints afterwards leaves
            // it unchanged.
            System.Array.Copy(contactPoints,copy,contactPoints.Length);
            
            return copy;
        }
    }
}
