using System;
using UnityEngine;

namespace RaltaTia
{
    /// <summary>
    /// Transfers the position of a locked object with respect to
    /// a reference system onto a target system.
    /// </summary>
    [ExecuteInEditMode]
    public class spaceProxy : MonoBehaviour
    {
        public bool dorotation = false;

        [Serializable]
        public struct SpaceSystem
        {
            /// <summary>
            /// Object the sattelite is orbiting
            /// </summary>
            public Transform body;
            /// <summary>
            /// Object that moves along the solar system
            /// e.g. the planet or moon in our own solat system
            /// </summary>
            public Transform satellite;
            /// <summary>
            /// Object that the satellite moves with reference to,
            /// e.g. the sun in our own solar system
            /// </summary>
            public Transform moon;

            /// <summary>
            /// Radius of the body object. Derived from body's collider.
            /// </summary>
            public float SurfaceRadius;

            /// <summary>
            /// Distance from body object's center to moon's center
            /// when the satellite is touching both objects
            /// </summary>
            public float DistanceRadius;

            public void setDistance(Vector3 p)
            {
                DistanceRadius = (p - body.position).magnitude;
            }

            public void init()
            {
                if(body != null)
                {
                    SurfaceRadius = radius(body);
                    if(moon != null)
                        setDistance(moon.position);
                }
            }

            public bool ready
            {
                get
                {
                    return body != null && satellite != null && DistanceRadius > 0;
                }
            }
        }

        public SpaceSystem referenceSpace, targetSpace;

        /// <summary>
        /// Biggest axis scale
        /// </summary>
        /// <returns>Biggest side</returns>
        /// <param name="vec">Vector to analyse</param>
        private static float maxAxis(Vector3 vec)
        {
            return Mathf.Max(vec.x, Mathf.Max(vec.y, vec.z));
        }

        /// <summary>
        /// Object approximate radius assuming that it contains a sphere collider
        /// and undistorted scale.
        /// </summary>
        /// <param name="trans">Transform of the object</param>
        /// <returns></returns>
        private static float radius(Transform trans)
        {
            return trans.GetComponent<SphereCollider>().radius * maxAxis(trans.lossyScale);
        }

        /// <summary>
        /// Return the vec3 world position with radius as the W value
        /// of the vec4. Z is forward
        /// </summary>
        private static Vector4 sphere(SphereCollider sphereCollider, bool offset = false)
        {
            Transform t = sphereCollider.transform;
            Vector4 v = t.TransformPoint(sphereCollider.center);
            if (offset) v -= (Vector4)t.position;
            v.w = sphereCollider.radius * maxAxis(t.lossyScale);
            return v;
        }

        private static Vector4 sphere(Transform trans, bool offset = false)
        {
            var sphereCollider = trans.GetComponent<SphereCollider>();
            return sphere(sphereCollider, offset);
        }

        private static void DrawAxis(Transform trans)
        {
            Debug.DrawRay(trans.position, trans.rotation * Vector3.forward, Color.blue);
            Debug.DrawRay(trans.position, trans.rotation * Vector3.up, Color.green);
            Debug.DrawRay(trans.position, trans.rotation * Vector3.left, Color.red);
        }

        /// <summary>
        /// Inverse lerp that can extrapolate (unclamped)
        /// </summary>
        /// <param name="min">min value</param>
        /// <param name="max">max value</param>
        /// <param name="value">value to locate</param>
        /// <returns>position of value relative to min and max values</returns>
        private static float unclampedLerp(float min, float max, float value)
        {
            return (value - min) / (max - min);
        }

        /// <summary>
        /// Places the target satellite so its position relative to the target body matches the
        /// original's, scaled between surface and distance radii. Returns 0 if either system is not
        /// ready.
        /// </summary>
        public static float RetargetSpace(ref SpaceSystem original, ref SpaceSystem target, bool useRotation = false)
        {
            // The ready check runs before init, so DistanceRadius must already be positive from a
            // previous init or the inspector.
            if (!original.ready || !target.ready)
                return 0f;

            original.init();
            target.init();

            Vector4 satOriginal = sphere(original.satellite);
            // The offset form gives the collider centre relative to the transform, subtracted at
            // the end so the collider rather than the pivot lands on finalPosition.
            Vector4 satTarget = sphere(target.satellite, true);
            Vector4 moonOriginal = sphere(original.body);

            Vector4 moonTarget = sphere(target.body);

            float satRadiusOriginal = satOriginal.w;
            float satRadiusTarget = satTarget.w;
            Vector3 satPositionDiff = satOriginal - moonOriginal;
            float satDistance = satPositionDiff.magnitude;

            //lerp from surface of the planet to the distance maxim distance (outside its gravity)
            //clamped to not go below zero (planet surface)
            float minDiff = Mathf.Max(0, unclampedLerp(original.SurfaceRadius, original.DistanceRadius - satRadiusOriginal, satDistance - satRadiusOriginal));
            // Clamped fraction of the touching distance; e.g. surface 1, satellite radius 1,
            // satDistance 1 gives 0.5.
            float distanceRatio = Mathf.InverseLerp(0, original.SurfaceRadius + satRadiusOriginal, satDistance);

            float differenceToAdd = (satRadiusTarget + target.SurfaceRadius) * distanceRatio;
            float positionToAdd = (target.DistanceRadius - target.SurfaceRadius - satRadiusTarget) * minDiff;
            // If the satellite sits exactly on the body centre the direction is zero and the
            // satellite is placed at the body centre.
            Vector3 direction = satPositionDiff.normalized;
            Vector3 finalAddition = (direction) * (differenceToAdd + positionToAdd);

            if (useRotation)
            {
                // Re-expresses the offset in the target body's frame so its orientation carries
                // over.
                Vector3 originalLocalRot = original.body.InverseTransformDirection(finalAddition);
                finalAddition = target.body.TransformDirection(originalLocalRot);
                DrawAxis(original.body);
                DrawAxis(target.body);
            }
            Vector3 finalPosition = (Vector3)moonTarget + finalAddition;
            target.satellite.position = finalPosition - (Vector3)satTarget;

            //draw debug lines in realtime to help understanding the math
            Vector3 moonPosition = moonTarget;
            Vector3 surfacePosition = moonPosition + finalAddition.normalized * differenceToAdd;
            Vector3 positionLimit = surfacePosition + finalAddition.normalized * Mathf.Clamp01(positionToAdd);
            Debug.DrawLine(moonPosition, surfacePosition, Color.red);
            Debug.DrawLine(surfacePosition, positionLimit, Color.green);
            Debug.DrawLine(positionLimit, positionLimit + finalAddition.normalized * Mathf.Max(0, positionToAdd - 1), Color.yellow);

            // 1 when touching the surface, falling to 0 once the target offset reaches one unit.
            return 1 - Mathf.Clamp01(positionToAdd);
        }
        private void Update() {

        }
    }
}
