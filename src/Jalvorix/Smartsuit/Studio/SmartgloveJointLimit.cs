/*
 * Limits a joint's local rotation every frame, in edit mode as well as play mode, by passing it
 * through a JointLimits value. When the object is selected, it also draws those limits as gizmos.
 * The gizmo frame is centred on the joint, turned by the parent's rotation times limits.space and
 * scaled by size, so every ray and arc after it is drawn in unit space. Red, green and blue fans
 * show the y, x and z ranges. A gray 48-segment loop traces the combined clamped outline.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [ExecuteInEditMode]
    public class SmartgloveJointLimit : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
            // The result of limits.ApplyTo is written back every frame, so any local rotation set
            // elsewhere is replaced by the limited one.
            transform.localRotation = limits.ApplyTo(transform.localRotation);
        }

        /// <summary>
        /// Starts at the direction secondaxis gives when turned perpendicular to axis, then turns
        /// about axis by arc / (count - 1) degrees per step, so the last point lands exactly at
        /// arc. With arc 90 and count 12, each step is about 8.18 degrees. count is raised to at
        /// least 3.
        /// </summary>
        public static void Arc(Vector3 pos, Vector3 axis, Vector3 secondaxis, float radius, float arc,
            int count = 12)
        {
            Vector3 direction = pos + Quaternion.LookRotation(axis, secondaxis) * Vector3.up * radius;
            if (count < 3) count = 3;
            for (var i = 0; i < count; i++)
            {
                Vector3 direction2 = pos + Quaternion.LookRotation(axis, secondaxis) *
                    Quaternion.Euler(0, 0, (arc / (count - 1)) * i) *
                    Vector3.up * radius;
                Gizmos.DrawLine(direction, direction2);
                direction = direction2;
            }
        }

        public JointLimits limits = new JointLimits { space = Quaternion.identity };
        public float size = 1f;

        void OnDrawGizmosSelected()
        {
            if (!transform.parent)
            {
                Gizmos.DrawWireSphere(transform.position, size);
                return;
            }

            // With exactly one child, the gizmo scale follows the distance to that child, and this
            // overwrites the serialized size field.
            if (transform.childCount > 0 && transform.childCount == 1)
            {
                size = (transform.GetChild(0).position - transform.position).magnitude;
            }

            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.parent.rotation * limits.space,
                Vector3.one * size);
            var center = Vector3.zero;
            var referenceforward = Vector3.forward;
            var referenceup = Vector3.up / 2f;

            Gizmos.color = Color.red;
            // Pitch is negated about X, so a positive y limit turns the forward ray upward.
            Gizmos.DrawRay(center, Quaternion.Euler(-limits.min.y, 0, 0) * referenceforward);
            Gizmos.DrawRay(center, Quaternion.Euler(-limits.max.y, 0, 0) * referenceforward);
            Arc(center, Vector3.left, Quaternion.Euler(-limits.min.y, 0, 0) * referenceforward, 1f,
                limits.max.y - limits.min.y, 12);

            Gizmos.color = Color.green;
            Gizmos.DrawRay(center, Quaternion.Euler(0, limits.min.x, 0) * referenceforward);
            Gizmos.DrawRay(center, Quaternion.Euler(0, limits.max.x, 0) * referenceforward);
            Arc(center, Vector3.up, Quaternion.Euler(0, limits.min.x, 0) * referenceforward, 1f,
                limits.max.x - limits.min.x, 12);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(referenceforward / 2f, Quaternion.Euler(0, 0, limits.min.z) * referenceup);
            Gizmos.DrawRay(referenceforward / 2f, Quaternion.Euler(0, 0, limits.max.z) * referenceup);
            // The roll fan is drawn halfway along forward, with half-length rays and radius 0.5.
            Arc(referenceforward / 2f, Vector3.forward, Quaternion.Euler(0, 0, limits.min.z) * referenceup, 0.5f,
                limits.max.z - limits.min.z, 12);

            Gizmos.color = Color.gray;
            var Step = 48;
            for (var i = 0; i < Step; i++)
            {
                // Each pair of angles walks a circle of radius 360 in x/y. ArcClamp limits each
                // point to min..max, and ShrinkWrap turns it into a rotation of forward, so the
                // drawn lines form a closed loop. At i = 12, a is π/2 and the input is about (0,
                // 360, 0). At i = 47, b reaches 2π and closes the loop.
                var a = ((float)1 / Step) * i * Mathf.PI * 2;
                var b = ((float)1 / Step) * (i + 1) * Mathf.PI * 2;
                var direction1 =
                    ShrinkWrapRotation.ShrinkWrap(ShrinkWrapRotation.ArcClamp(
                        new Vector3(Mathf.Cos(a) * 360f, Mathf.Sin(a) * 360f, 0f), limits.min, limits.max)) *
                    referenceforward;
                var direction2 =
                    ShrinkWrapRotation.ShrinkWrap(ShrinkWrapRotation.ArcClamp(
                        new Vector3(Mathf.Cos(b) * 360f, Mathf.Sin(b) * 360f, 0f), limits.min, limits.max)) *
                    referenceforward;
                Gizmos.DrawLine(direction1, direction2);
            }
        }
    }
}
