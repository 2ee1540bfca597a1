/*
 * Collider geometry helpers: the lowest world point of box, sphere, capsule and mesh colliders,
 * collider centres, where a ray through an oriented box's centre enters it, a debug support circle
 * under a capsule, and the landing point of a ballistic shot under standard gravity.
 * LowestPointOnCollider dispatches to the per-type low-point methods. ColliderandPoint uses it to
 * keep a tracked point in collider-local space plus a world-space snapshot. Drawing goes through
 * Debug.DrawLine and Draw.Circle.
 */
using UnityEngine;

namespace Jalvorix {
    /// <summary>
    /// Inside namespace Jalvorix, an unqualified Physics names this class rather than
    /// UnityEngine.Physics.
    /// </summary>
    public static class Physics {
        public static Color DefaultColor = Color.yellow;
        /// <summary>
        /// Standard gravity, in metres per second squared. It is fixed here and not read from
        /// Unity's physics settings.
        /// </summary>
        const float G = 9.80665f;

        // Capsule Collider 
        public static void CapsuleSupport(CapsuleCollider capsule) {
            Transform t = capsule.transform;
            Vector3 dirvector = Vector3.right;
            if (capsule.direction == 1)  // y
                dirvector = Vector3.up;
            else if (capsule.direction == 2) // z
                dirvector = Vector3.forward;

            // Half the straight segment between the hemisphere centres: height 2 with radius 0.5
            // gives 0.5. up and down are world-space offsets from the centre to those hemisphere
            // centres, with rotation and scale applied.
            float length = (capsule.height - capsule.radius * 2) / 2;
            Vector3 up = t.TransformVector(dirvector * length);
            Vector3 down = t.TransformVector(-dirvector * length);
            Vector3 localLowPoint = up.y < down.y ? up : down;
            Debug.DrawLine(up, down, Color.yellow);

            float distancetobottom = capsule.transform.TransformVector(Vector3.down * capsule.radius).magnitude;
            Vector3 toBottom = new Vector3(0, -distancetobottom);

            // Vertical extent of the segment: 1 for an upright unit-scale capsule of height 2 and
            // radius 0.5, and 0 when it lies flat. The Lerp calls below clamp it to 0..1.
            float nearbyness = Mathf.Abs(Vector3.Dot(Vector3.up, up - down));

            Vector3 middle = capsule.transform.TransformPoint(capsule.center);
            Vector3 lowest = middle + localLowPoint + toBottom;
            Vector3 midredux = new Vector3(middle.x, lowest.y, middle.z);
            float distanceboth = new Vector3(up.x, 0, up.z).magnitude;

            // For the upright example, lowest is one unit below the centre, and the circle sits
            // there with radius 0.5 in green. A flat capsule gets a yellow circle at its lowest
            // point, with just the scaled radius.
            Draw.Circle(Vector3.Lerp(lowest, midredux, nearbyness),
                Vector3.up,
                distancetobottom + Mathf.Lerp(0, distanceboth, nearbyness),
                Color.Lerp(Color.yellow, Color.green, nearbyness),
                24);
        }

        public static Vector3 CapsuleLowPoint(CapsuleCollider capsule) {
            Vector3 dirvector = Vector3.right;
            if (capsule.direction == 1)  // y
                dirvector = Vector3.up;
            else if (capsule.direction == 2) // z
                dirvector = Vector3.forward;

            float length = (capsule.height - capsule.radius * 2) / 2;
            Vector3 up = capsule.transform.TransformVector(dirvector * length);
            Vector3 down = capsule.transform.TransformVector(-dirvector * length);
            Vector3 localLowPoint = up.y < down.y ? up : down;

            // The lower hemisphere centre in world space, dropped straight down by the radius
            // scaled along local down.
            return capsule.transform.TransformPoint(capsule.center) + localLowPoint +
                Vector3.down * capsule.transform.TransformVector(Vector3.down * capsule.radius).magnitude;
        }

        public static Vector3 SphereLowPoint(SphereCollider sphere) {
            return sphere.transform.TransformPoint(sphere.center) + Vector3.down * sphere.transform.TransformVector(Vector3.down * sphere.radius).magnitude;
        }

        /// <summary>
        /// Extension method. Capsule, sphere and box colliders map their local center to world
        /// space, a MeshCollider uses its world bounds centre, and any other type falls back to the
        /// transform position.
        /// </summary>
        public static Vector3 CenterOfCollider(this Collider collider) {
            if (collider is CapsuleCollider) {
                return collider.transform.TransformPoint((collider as CapsuleCollider).center);
            } else if (collider is SphereCollider) {
                return collider.transform.TransformPoint((collider as SphereCollider).center);
            } else if (collider is BoxCollider) {
                return collider.transform.TransformPoint((collider as BoxCollider).center);
            } else if (collider is MeshCollider) {
                return (collider as MeshCollider).bounds.center;
            }

            return collider.transform.position;
        }

        /// <summary>
        /// The strict &lt; keeps the first index on ties; an empty array returns 0.
        /// </summary>
        public static int lowestVectorIndex(Vector3[] points) {

            int best = 0;
            float lowestPassed = float.MaxValue;
            for (int i = 0; i < points.Length; i++) {
                if (points[i].y < lowestPassed) {
                    lowestPassed = points[i].y;
                    best = i;
                }
            }
            return best;
        }

        public static int lowestVectorIndex(Vector3[] points, float[] speeds, int current) {

            int best = 0;
            float lowestPassed = float.MaxValue;
            float speed = speeds[current];
            for (int i = 0; i < points.Length; i++) {
                // Only points whose speed is at most speeds[current] compete, so the point at
                // current is itself a candidate. Index 0 is returned when nothing passes.
                if (points[i].y < lowestPassed && speeds[i] <= speed) {
                    lowestPassed = points[i].y;
                    best = i;
                }
            }
            return best;
        }

        public static Vector3[] boxCorners(BoxCollider box) {
            Vector3[] points = new Vector3[8];
            int count = 0;
            for (int x = -1; x < 2; x += 2) {
                for (int y = -1; y < 2; y += 2) {
                    for (int z = -1; z < 2; z += 2) {
                        // With x outermost and z innermost, index = 4*(x>0) + 2*(y>0) + (z>0).
                        // Index 0 is the (-,-,-) corner and index 7 is (+,+,+), all in world
                        // space.
                        points[count] = box.transform.TransformPoint(box.center + Vector3.Scale(new Vector3(x, y, z), box.size / 2f));
                        ++count;
                    }
                }
            }

            return points;
        }

        public static Vector3 BoxLowPoint(BoxCollider box) {
            var corners = boxCorners(box);
            return corners[lowestVectorIndex(corners)];
        }

        public static Vector3 MeshLowPoint(MeshCollider mesh) {
            if (mesh.sharedMesh != null) {
                var vertices = mesh.sharedMesh.vertices;
                for (int i = 0; i < vertices.Length; i++) {
                    // Vertices are moved to world space in place before the lowest is picked.
                    vertices[i] = mesh.transform.TransformPoint(vertices[i]);
                }
                return vertices[lowestVectorIndex(vertices)];
            }
            return mesh.transform.position;
        }

        public static Vector3 RayCastOnBox(Vector3 ray, Vector3 center, Vector3 dimension, Quaternion orientation) {
            // Each face vector spans the full dimension along one local axis, so center +
            // normal*0.5 is that face's centre.
            Vector3[] normals = {   orientation * new Vector3(dimension.x, 0, 0),
                                    orientation * new Vector3(-dimension.x, 0, 0),
                                    orientation * new Vector3(0, dimension.y, 0),
                                    orientation * new Vector3(0, -dimension.y, 0),
                                    orientation * new Vector3(0, 0, dimension.z),
                                    orientation * new Vector3(0, 0, -dimension.z) };

            Vector3 bestPoint = center;
            float distance = 10000;
            for (int n = 0; n < normals.Length; n++) {      // only check non hidden normals
                // Only faces pointing against ray, the ones it enters through, are tested. The
                // test ray starts ten ray-lengths behind center and passes through it.
                if (Vector3.Dot(normals[n].normalized, ray.normalized) < 0) {
                    Plane plane = new Plane(normals[n], center + normals[n] * 0.5f);
                    Ray bla = new Ray(center - ray * 10, ray);

                    float distToPlane;
                    if (plane.Raycast(bla, out distToPlane)) {
                        Vector3 possiblePoint = bla.GetPoint(distToPlane);
                        float possibleDistance = Vector3.Distance(center, possiblePoint);
                        // The hit nearest center is where the ray enters the box, since the other
                        // entry-side planes are crossed farther out. Example: a unit axis-aligned
                        // cube with ray (1,0,0) tests only the -x face and returns center -
                        // (0.5,0,0). If no plane is hit, the result is center.
                        if (possibleDistance < distance) {
                            bestPoint = possiblePoint;
                            distance = possibleDistance;
                        }
                    }
                }
            }
            return bestPoint;
        }

        public static Vector3 LowestPointOnCollider(Collider collider) {
            if (collider is BoxCollider) {
                return Physics.BoxLowPoint((BoxCollider)collider);
            } else if (collider is SphereCollider) {
                return Physics.SphereLowPoint((SphereCollider)collider);
            } else if (collider is CapsuleCollider) {
                return Physics.CapsuleLowPoint((CapsuleCollider)collider);
            } else if (collider is MeshCollider) {
                return Physics.MeshLowPoint((MeshCollider)collider);
            }
            // Collider types other than the four handled return the world origin.
            return Vector3.zero;
        }

        [System.Serializable]
        public struct ColliderandPoint {
            public Collider collider;

            /// <summary>
            /// Stored in collider-local space, so worldPoint follows the collider as it moves.
            /// </summary>
            private Vector3 localpoint;
            private Vector3 previousPoint;

            public void UpdateToLowestPoint() {
                var point = Physics.LowestPointOnCollider(collider);
                localpoint = collider.transform.InverseTransformPoint(point);
            }

            public Vector3 worldPoint {
                get {
                    return collider.transform.TransformPoint(localpoint);
                }
                set {
                    localpoint = collider.transform.InverseTransformPoint(value);
                }
            }

            public Vector3 GetLowestPoint() {
                return Physics.LowestPointOnCollider(collider);
            }

            public Vector3 GetCenterOfGravity() {
                return Physics.CenterOfCollider(collider);
            }

            public void StorePoint() {
                UpdateToLowestPoint();
                // Refreshes the lowest point, then snapshots it in world space; unlike worldPoint,
                // this copy stays put when the collider later moves.
                previousPoint = worldPoint;
            }

            public Vector3 getPreviousPoint() {
                return previousPoint;
            }
        }

        // return point the shoot hits the level level at. gravity 9.80665
        public static Vector3 ShootBallReachLevel(Vector3 origin, Vector3 velocity, float level = 0, bool drawit = false) {
            // At or below level, the origin is returned unchanged.
            float height = origin.y - level;
            if (height <= 0) {
                return origin;
            }

            // velocityup is the downward speed. Solving velocityup*t + G*t*t/2 = height gives the
            // landing time overG. Example: origin 5 units above level with velocity (2,0,0) gives
            // sqt ≈ 9.903 and overG ≈ 1.01 s, so the landing point is about 2.02 units along x.
            float velocityup = -velocity.y;
            float sqt = Mathf.Sqrt(Mathf.Abs(velocityup * velocityup) + G * 2 * height);
            float overG = (-velocityup + sqt) / G;

            Vector3 endpoint = new Vector3(origin.x + velocity.x * overG, level,
                                            origin.z + velocity.z * overG);

            if (drawit) {
                // Draws sixteen straight segments at equal time steps up to overG, using the same
                // drop formula, then a circle of radius 0.25 at the landing point.
                int steps = 16;
                Vector3 prevpoint = origin;
                for (int i = 0; i < steps; i++) {
                    float time = (overG / steps) * (i + 1);
                    float drop = velocityup * time + 0.5f * G * time * time;
                    Vector3 point = new Vector3(origin.x + velocity.x * time, origin.y - drop, origin.z + velocity.z * time);

                    Debug.DrawLine(prevpoint, point, Physics.DefaultColor);
                    prevpoint = point;
                }
                Draw.Circle(endpoint, Vector3.up, .25f, Physics.DefaultColor);
            }

            return endpoint;
        }
    }
}
