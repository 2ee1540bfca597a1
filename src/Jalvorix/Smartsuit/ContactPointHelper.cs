using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Here to be used in Inspector mode
    /// please don't use it, just a helper to setup body object used for collisions
    /// </summary>
    [ExecuteInEditMode]
    public class ContactPointHelper : MonoBehaviour
    {
        /// <summary>
        /// Condensed contact points, must be correlated with Model JSON
        /// </summary>
        public SensorBodyModel.ContactPoint[] contactPoints;

        /// <summary>
        /// Index into contactPoints that MoveLast sends to the end; it must be from 0 to Length - 1
        /// or MoveLast only logs an error.
        /// </summary>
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
                    var worldPoint = contactPoints[i].WorldPoint();
                    // A right value other than -1, 0 or 1 matches no case, so the sphere keeps the
                    // previous point's colour, or blue for the first point.
                    switch (contactPoints[i].right)
                    {
                        case -1:
                            Gizmos.color = Colors.Filter.Walk_LeftFootTrack;
                            break;
                        case 0:
                            Gizmos.color = Colors.Filter.MonkeyColor;
                            break;
                        case 1:
                            Gizmos.color = Colors.Filter.Walk_RightFootTrack;
                            break;
                    }
                    
                    // The radius is scaled by the bone's transform, so the sphere follows the
                    // bone's scale; a radius of 0.1 on a bone scaled by 2 draws a sphere of radius
                    // 0.2.
                    Gizmos.DrawSphere(worldPoint,contactPoints[i].bone.TransformVector(Vector3.left*contactPoints[i].radius).magnitude);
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
            // A null contactPoints array throws here, since only OnDrawGizmos checks for null.
            if (MoveToLast >= 0 && MoveToLast < contactPoints.Length)
            {
                var joints = new List<SensorBodyModel.ContactPoint>();
                for (int i = 0; i < contactPoints.Length; i++)
                {
                    if (i != MoveToLast)
                    {
                        joints.Add(contactPoints[i]);
                    }
                }

                // The chosen point goes last while the others keep their relative order; with
                // MoveToLast 1, points A B C D become A C D B.
                joints.Add(contactPoints[MoveToLast]);
                contactPoints =  joints.ToArray();
            }
            else
            {
                Debug.LogError("Out of range");
            }
        }

        public SensorBodyModel.ContactPoint[] CopyContactPoints()
        {
            var copy = new SensorBodyModel.ContactPoint[contactPoints.Length];
            // The new array holds the same elements as contactPoints, so later resizing or
            // reordering of contactPoints does not change it.
            System.Array.Copy(contactPoints,copy,contactPoints.Length);
            
            return copy;
        }

        public void ExtractContactPointsFromModel()
        {
            var colliders = new List<UnityEngine.ContactPoint>();
            // The loop body is empty, so this method adds nothing to colliders.
            for (int i = 0; i < 19; i++)
            {
            }
        }
    }
}
