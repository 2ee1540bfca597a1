/*
 * Converts rotations to and from a Vector3. Its xy part is the direction the forward axis tilts,
 * with a length equal to the tilt in degrees from +Z, and its z part is the roll about that axis.
 * The clamp functions keep such vectors inside boxes, ellipsoids, cylinders or per-quadrant
 * ellipses. NearestRotation and NearestRotationInAxis combine ArcClamp with ShrinkWrap and
 * quaternion deltas. SwingLimit clamps the forward direction with DialClamp and clamps the roll
 * separately.
 */
using UnityEngine;

namespace NorreNix
{
    public static class ShrinkWrapRotation
    {
        public static Vector3 ShrinkWrap(this Quaternion rotation)
        {
            var forward = rotation * Vector3.forward;

            var angle = Vector3.Angle(Vector3.forward, forward);
            // Example: Euler(0, 90, 0) gives forward (1, 0, 0), angle 90 and xy (90, 0). When
            // forward is not tilted, the code normalizes a zero vector, which gives xy (0, 0).
            var xy = (new Vector2(forward.x, forward.y)).normalized * angle; 

            var axis = Vector3.Cross(forward, Vector3.forward);
            // Swinging forward back onto +Z leaves only roll, which is read as the signed angle of
            // up about +Z. In the example the swing is about -Y, up stays +Y and z is 0.
            var reference = Quaternion.AngleAxis(angle, axis) * rotation * Vector3.up;
            var z = Vector3.SignedAngle(Vector3.up, reference, Vector3.forward);

            return new Vector3(xy.x, xy.y, z);
        }

        public static Vector2 AzimuthalPosition(this Vector3 vector)
        {
            var normalizedVector = vector.normalized;

            var offsetAngle = Vector3.Angle(Vector3.forward, normalizedVector);
            return (new Vector2(normalizedVector.x, normalizedVector.y)).normalized * offsetAngle;
        }

        public static Vector2 AzimuthalPosition(this Quaternion rot)
        {
            return AzimuthalPosition(rot* Vector3.forward);
        }

        /// <summary>
        /// This is the z part of ShrinkWrap on its own.
        /// </summary>
        public static float Roll(this Quaternion rot)
        {
            var forward = rot * Vector3.forward;

            var angle = Vector3.Angle(Vector3.forward, forward);

            var axis = Vector3.Cross(forward, Vector3.forward);
            var reference = Quaternion.AngleAxis(angle, axis) * rot * Vector3.up;
            return  Vector3.SignedAngle(Vector3.up, reference, Vector3.forward);
        }

        public static Vector2 ShrinkWrapSurface(this Quaternion rotation)
        {
            return rotation.AzimuthalPosition();
        }

        /// <summary>
        /// Inverse of ShrinkWrap(Quaternion): it applies roll about Z first, then a swing of |xy|
        /// degrees about +Z cross (x, y, 0). For example, (90, 0, 0) sends forward to (1, 0, 0).
        /// </summary>
        public static Quaternion ShrinkWrap(this Vector3 vector)
        {
            var axis = Vector3.Cross(Vector3.forward, new Vector3(vector.x, vector.y, 0));
            var angle = (new Vector2(vector.x, vector.y)).magnitude;
            var roll = vector.z;
            return Quaternion.AngleAxis(angle, axis) * Quaternion.Euler(0, 0, roll);
        }

        /// <summary>
        /// Only the swing is applied, to +Z, so z (roll) is ignored and the result is a unit
        /// direction.
        /// </summary>
        public static Vector3 DirectionOfAzimuthalPosition(this Vector3 vector)
        {
            var axis = Vector3.Cross(Vector3.forward, new Vector3(vector.x, vector.y, 0));
            var angle = (new Vector2(vector.x, vector.y)).magnitude;
            return (Quaternion.AngleAxis(angle, axis) * Vector3.forward);
        }

        // clamp functions

        public static Vector3 BoxClamp(this Vector3 vector, Vector3 min, Vector3 max)
        {
            // Each component is clamped on its own, which keeps the vector inside the axis-aligned
            // box.
            for (int i = 0; i < 3; i++)
            {
                vector[i] = Mathf.Clamp(vector[i], min[i], max[i]);
            }
            return vector;
        }

        /// <summary>
        /// Clamps to the ellipsoid inscribed in the min-max box, pulling outside points back along
        /// the ray from its centre. Example: with a box of ±10, vector (20, 0, 0) scales to (2, 0,
        /// 0), magnitude 2, so the result is (10, 0, 0). A zero half-range is left unscaled to
        /// avoid dividing by zero.
        /// </summary>
        public static Vector3 SphereClamp(this Vector3 vector, Vector3 min, Vector3 max)
        {
            var mid = (min + max) / 2;
            var range = (max - min) / 2;

            //scale the missed vector
            var missvec = vector - mid;
            for (int i = 0; i < 3; i++)
            {
                if (range[i] != 0)
                    missvec[i] = missvec[i] / range[i];
            }

            //hit the sphere
            if (missvec.magnitude > 1)
            {
                var normalizedvec = missvec.normalized;
                for (int i = 0; i < 3; i++)
                {
                    vector[i] = mid[i] + normalizedvec[i] * range[i];
                }
            }

            return vector;
        }

        /// <summary>
        /// Applies the same ellipse test as SphereClamp, but in xy only; z is clamped on its own to
        /// [min.z, max.z].
        /// </summary>
        public static Vector3 CylinderClamp(this Vector3 vector, Vector3 min, Vector3 max)
        {
            var mid = (min + max) / 2;
            var range = (max - min) / 2;

            //scale the missed vector
            var missvec = vector - mid;
            for (int i = 0; i < 2; i++)
            {
                if (range[i] != 0)
                    missvec[i] = missvec[i] / range[i];
            }
            missvec.z = 0;

            //hit the sphere
            if (missvec.magnitude > 1)
            {
                var normalizedvec = missvec.normalized;
                for (int i = 0; i < 2; i++)
                {
                    vector[i] = mid[i] + normalizedvec[i] * range[i];
                }
            }
            vector.z = Mathf.Clamp(vector.z, min.z, max.z);

            return vector;
        }

        /// <summary>
        /// Builds a quarter-ellipse for each sign quadrant around the origin. Negative values use
        /// min as the radius and other values use max, so with a negative min the signs cancel and
        /// the output stays in the input's quadrant. Example: min (-30, -60, -10), max (45, 90, 10)
        /// and vector (90, 0, 5) scale to (2, 0), giving (45, 0, 5).
        /// </summary>
        public static Vector3 ArcClamp(this Vector3 vector, Vector3 min, Vector3 max)
        {
            Vector3 radi = Vector3.zero;
            for (int i = 0; i < 3; i++)
                radi[i] = vector[i] < 0 ? min[i] : max[i];

           //scale the missed vector
            var missvec = vector;
            for (int i = 0; i < 2; i++)
                if (radi[i] != 0)
                    missvec[i] = missvec[i] / radi[i];

            missvec.z = 0; //project to xy plane

            //hit the arc
            var arcmag = missvec.magnitude;
            // z is clamped before the early return, so points already inside the arc get it too.
            vector.z = Mathf.Clamp(vector.z, min.z, max.z);
            if (arcmag < 1)
                return vector;
            var normalizedvec = missvec.normalized;
            for (int i = 0; i < 2; i++)
                vector[i] = normalizedvec[i] * radi[i];

            return vector;
        }

        public static Vector3 ArcClampIterative(this Vector3 vector, Vector3 min, Vector3 max)
        {
            Vector3 radi = Vector3.zero;
            for (int i = 0; i < 3; i++)
                radi[i] = vector[i] < 0 ? min[i] : max[i];

            //scale the missed vector
            var missvec = vector;
            for (int i = 0; i < 2; i++)
                if (radi[i] != 0)
                    missvec[i] = missvec[i] / radi[i];

            missvec.z = 0; //project to xy plane

            //hit the arc
            var arcmag = missvec.magnitude;
            vector.z = Mathf.Clamp(vector.z, min.z, max.z);
            if (arcmag < 1)
                return vector;
            var normalizedvec = (Vector2) (missvec.normalized);

            int iterations = 100;
            var point = new Vector2(vector.x, vector.y);
            Vector2 projectedposition = new Vector2(normalizedvec[0] * radi[0], normalizedvec[1] * radi[1]);
            var dist = (point - projectedposition).sqrMagnitude;
            // Step search for the arc point nearest the input's xy. Each step rotates by 10
            // degrees, and a step that increases the distance is reversed and halved. The worse
            // position is still kept, so the next step heads back. The search stops after 100
            // steps or when the step reaches 0.001 degrees. The radii stay the ones picked from
            // the input's signs.
            for (float rotation = 10 ; iterations > 0 && Mathf.Abs(rotation) > 0.001f; iterations--)
            {
                Vector2 normalizedprime = (Vector2)(Quaternion.AngleAxis(rotation, Vector3.forward) * (Vector3)normalizedvec);
                projectedposition = new Vector2(normalizedprime[0] * radi[0], normalizedprime[1] * radi[1]);
                var magnitude = (point - projectedposition).sqrMagnitude;

                if (magnitude > dist)
                    rotation *= -0.5f;

                normalizedvec = normalizedprime;
                dist = magnitude;
            }

            for (int i = 0; i < 2; i++)
                vector[i] = normalizedvec[i] * radi[i];

            return vector;
        }

        /// <summary>
        /// Performs the same per-component clamp as BoxClamp.
        /// </summary>
        public static Vector3 DiamondClamp(this Vector3 vector, Vector3 min, Vector3 max)
        {
            for (int i = 0; i < 3; i++)
            {
                vector[i] = Mathf.Clamp(vector[i], min[i], max[i]);
            }
            return vector;
        }

        // math functions
        public static Quaternion WorldRotation(Quaternion from, Quaternion to)
        {
            // WorldRotation(from, to) * from equals to, while LocalRotation below makes from *
            // delta equal to.
            return to * Quaternion.Inverse(from);
        }

        public static Quaternion LocalRotation(Quaternion from, Quaternion to)
        {
            return Quaternion.Inverse(from) * to;
        }



        /// <summary>
        /// Returns 0 inside the limits. Otherwise it returns half the angle between the original
        /// and clamped rotations, positive when the vector part of the delta between them points
        /// along axis.
        /// </summary>
        public static float NearestRotation(Vector3 shrinkwrapvector, Vector3 axis, Vector3 min, Vector3 max)
        {
            var rotationclamped = ArcClamp(shrinkwrapvector, min, max);

            if (shrinkwrapvector == rotationclamped)
                return 0;

            var fromquaternion = shrinkwrapvector.ShrinkWrap();
            var toquaternion = rotationclamped.ShrinkWrap();
            var angle = Quaternion.Angle(fromquaternion, toquaternion) / 2;

            if (angle > 0)
            {
                var from2to = WorldRotation(fromquaternion, toquaternion);
                var sign = Mathf.Sign(Vector3.Dot(new Vector3(from2to.x, from2to.y, from2to.z).normalized, axis));

                return angle * sign;
            }

            return 0;
        }

        /// <summary>
        /// FromToRotation turns R * axis back onto axis, so the result maps axis to itself and
        /// keeps only the twist about it.
        /// </summary>
        public static Quaternion Project(this Quaternion R, Vector3 axis, float thresh = 0.5f)
        {
            return (Quaternion.FromToRotation(R * axis, axis) * R).normalized;
        }

        /// <summary>
        /// fromquaternion stays the input's rotation, so each pass rotates that original by the
        /// twist about axis of the delta toward the current estimate's clamped rotation. The last
        /// estimate is returned, and a maxiterations of 0 returns the input unchanged.
        /// </summary>
        public static Vector3 NearestRotationInAxis(Vector3 vector, Vector3 axis, Vector3 min, Vector3 max, int maxiterations = 5)
        {
            var rotationclamped = ArcClamp (vector, min, max);
            if (vector == rotationclamped)
                return vector;

            var fromquaternion = vector.ShrinkWrap();

            for (int i = 0; i < maxiterations; i++)
            {
               var toquaternion = ArcClamp(vector, min, max).ShrinkWrap();

                vector = ((WorldRotation(fromquaternion, toquaternion).Project(axis, 0.5f)) * fromquaternion).ShrinkWrap();
            }


            
            return vector;
        }

        // rotations along constraint axes


        static Vector3 AXIS (int component, float length = 1) {
            // 0 gives -X, 1 gives +Y and 2 gives +Z, each scaled by length; any other value gives
            // +X with length ignored.
            switch (component) {
                case 0: return new Vector3(-length, 0, 0);
                case 1: return new Vector3(0, length, 0);
                case 2: return new Vector3(0, 0, length);
            }
            return new Vector3(1, 0, 0);
        }

        /// <summary>
        /// DialClamp limits the forward direction's turn about AXIS(axis) to [min.x, max.x]
        /// degrees, and roll is clamped to [min.z, max.z]. Both results are recombined through
        /// ShrinkWrap.
        /// </summary>
        public static Quaternion SwingLimit(this Quaternion rotation, Vector3 min, Vector3 max, int axis = 0)
        {
            Vector3 a = AXIS(axis, 1);
            Vector3 vectorForward = rotation * Vector3.forward;
            var orig = vectorForward;
            vectorForward = DialClamp(vectorForward, a, min.x, max.x);
            var rollclamped =  Mathf.Clamp(rotation.Roll(), min.z, max.z);

            Debug.DrawRay(Vector3.zero, vectorForward, Color.cyan * 0.8f);
            

            Debug.DrawLine (orig, vectorForward, Color.red);

            var clampedrotation = (Vector3)vectorForward.AzimuthalPosition();
            clampedrotation.z = rollclamped;
            return clampedrotation.ShrinkWrap();
        }

        /// <summary>
        /// angle is the elevation from the plane normal to axis, which is -90 along axis. Outside
        /// the limits, axis is rotated toward vector by the clamped angle plus 90, so the result
        /// has axis's length rather than vector's. Example: axis +Y, vector (0, 1, 0.1) and limits
        /// ±45 give angle -84.3, which becomes about (0, 0.707, 0.707).
        /// </summary>
        public static Vector3 RadialClamp (Vector3 vector, Vector3 axis, float min, float max) {
 
            float angle = Vector3.Angle(axis,vector) - 90;
            if ( angle < min || angle > max )
			{
                var newangle = Mathf.Clamp(angle, min, max) + 90;
				var normal = Vector3.Cross(axis, vector);
				return Quaternion.AngleAxis(newangle, normal) * axis;
			}
				
			return vector;
		}

        /// <summary>
        /// Clamps segment's signed angle about axis, measured from +Z projected onto the plane, and
        /// keeps the along-axis part unchanged. Example: axis +Y, vector (1, 0, 0) and limits ±45
        /// give angle 90, which becomes about (0.707, 0, 0.707).
        /// </summary>
        public static Vector3 DialClamp (Vector3 vector, Vector3 axis, float min, float max)
		{	
            Vector3 segment = Vector3.ProjectOnPlane(vector, axis);
            Vector3 missvec = vector - segment;
            // reference has unit length only when axis is perpendicular to +Z, as it is for
            // AXIS(0) and AXIS(1).
            Vector3 reference = Vector3.ProjectOnPlane(Vector3.forward, axis);
            float angle = Vector3.SignedAngle(reference, segment, axis);

             // These debug rays have no effect on the result.
             Debug.DrawRay(Vector3.zero, segment, Color.magenta);
             Debug.DrawRay(Vector3.zero, axis, Color.red);
             Debug.DrawRay(Vector3.zero, reference, Color.yellow);

            if ( angle < min || angle > max )
			{
				return Quaternion.AngleAxis(Mathf.Clamp(angle, min, max), axis) * (reference*segment.magnitude + missvec );
			}
			
			return vector;
   
        }


        /// <summary>
        /// 180 degrees maps to 1, and the whole vector, roll included, is capped at length 1.
        /// </summary>
        public static Vector3 NormalizeShrinkWrap(this Vector3 shrinkwrapvector)
        {
            return Vector3.ClampMagnitude(shrinkwrapvector / 180, 1);
        }

        public static Vector3 NormalizedWrap2Degrees(this Vector3 normalizedvector)
        {
            return Vector3.ClampMagnitude(normalizedvector * 180, 180);
        }

        /// <summary>
        /// The factor lerps from 1 to 1 / max(|x|, |y|) of the unit xy direction as the full
        /// magnitude, z included, reaches 180. For example, (127.3, 127.3, 0) becomes (180, 180,
        /// 0), and a zero xy keeps a factor of 1.
        /// </summary>
        public static Vector3 Cyl2Cube(this Vector3 vec)
        {
            var xya = new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y)).normalized;
            var magnitude = vec.magnitude / 180;
            var mag = xya == Vector2.zero ? 1 : Mathf.Lerp(1, 1 / Mathf.Max(xya.x, xya.y), magnitude);
            return new Vector3(vec.x * mag, vec.y * mag, vec.z);


        }

        /// <summary>
        /// Scales xy by the larger component of the unit xy direction, so (180, 180, 0) becomes
        /// about (127.3, 127.3, 0).
        /// </summary>
        public static Vector3 Cube2Cyl(this Vector3 vec)
        {
            var xya = new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y)).normalized;
            var dist = Mathf.Max(xya.x, xya.y) / 1;

            return new Vector3(vec.x * dist, vec.y * dist, vec.z);
        }

        /// <summary>
        /// Scales xy by d / atan(d), where d is the xy length over correctionRadius; this factor
        /// grows outward, and d = 0 is special-cased to avoid 0 / 0. With the defaults, (180, 0, 0)
        /// goes to an x of about 114.6.
        /// </summary>
        public static Vector3 Pincushion(this Vector3 vec, float correctionRadius=180, float zoom=0.5f)
        {
            var magnitude = new Vector2(vec.x, vec.y).magnitude;
            var distance = magnitude / correctionRadius;
            var f = distance == 0 ? 1 : distance / Mathf.Atan(distance);
            return new Vector3(f * vec.x * zoom, f * vec.y * zoom, vec.z);
        }

        /// <summary>
        /// Scales xy by atan(d) / d, which shrinks outward. With the defaults, (180, 0, 0) goes to
        /// an x of about 282.7.
        /// </summary>
        public static Vector3 Barrel(this Vector3 vec, float correctionRadius=180, float zoom=2.0f)
        {
            var magnitude = new Vector2(vec.x, vec.y).magnitude;
            var distance = magnitude / correctionRadius;
            var r = distance == 0 ? 1 : Mathf.Atan(distance) / distance;
            return new Vector3(r * vec.x * zoom, r * vec.y * zoom, vec.z);
        }

    }
}
