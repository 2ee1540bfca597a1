// Stand-in for Unity's physics module: colliders, rigidbodies and joints keep their settings; there is no simulation, and scene queries find nothing. A lone collider answers Raycast and ClosestPoint with real geometry.
namespace UnityEngine
{
    public struct ContactPoint
    {
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
    }

    public static class Physics
    {
        public static bool autoSyncTransforms;
        const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            return false;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            return false;
        }

    }

    public class Collider : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        internal override bool EnabledSelf => _enabled;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        // The world box around the local bounds, corners through the transform.
        public Bounds bounds
        {
            get
            {
                var b = LocalBounds;
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    var c = b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    var w = transform.TransformPoint(c);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>
        /// Only SphereCollider overrides this, so box, capsule and mesh colliders report no hit in
        /// this stub, unlike Unity, which tests their shape.
        /// </summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }

        /// <summary>
        /// Clamps to the world axis-aligned box from bounds, so for a rotated box, a capsule or a
        /// mesh the point can lie off the shape, unlike Unity, which finds the nearest point on the
        /// shape itself; a point inside the box comes back unchanged.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            var b = bounds;
            return new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);

        Vector3 WorldCenter => transform.TransformPoint(center);

        float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var c = WorldCenter;
            float r = WorldRadius;
            var d = ray.direction.normalized;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, d);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0f)
            {
                return false;
            }
            float sq = Mathf.Sqrt(disc);
            float t = -b - sq;
            if (t < 0f)
            {
                if (-b + sq < 0f || oc.sqrMagnitude <= r * r)
                {
                    // Unity reports no hit for a ray that starts inside the sphere.
                    return false;
                }
                t = -b + sq;
            }
            if (t > maxDistance)
            {
                return false;
            }
            hitInfo.point = ray.origin + d * t;
            hitInfo.normal = (hitInfo.point - c).normalized;
            hitInfo.distance = t;
            hitInfo.collider = this;
            return true;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            var c = WorldCenter;
            float r = WorldRadius;
            var off = position - c;
            return off.sqrMagnitude <= r * r ? position : c + off.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                var size = Vector3.one * radius * 2f;
                size[direction] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBounds => sharedMesh == null ? base.LocalBounds : sharedMesh.bounds;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        public float drag;
        public float angularDrag = 0.05f;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }
    }

    public struct SoftJointLimit
    {
        public float limit;
        public float bounciness;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
        public Vector3 anchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis = Vector3.up;
        public SoftJointLimit lowTwistLimit;
        public SoftJointLimit highTwistLimit;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Joint2D : Behaviour
    {
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
    }

    public class TargetJoint2D : AnchoredJoint2D
    {
        public Vector2 target;
    }

    public class Collider2D : Behaviour
    {
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }
}
