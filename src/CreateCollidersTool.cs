/*
 * Builds capsule colliders across this object's transform hierarchy and can rotate bones so that
 * overlapping capsules separate. Create has two modes. With a skinned renderer, GetBoundsFromSkin
 * gives per-bone vertex bounds and MakeColliderWithBounds fits a capsule to each. Without one,
 * MakeCollider runs each transform toward the child that ValidChild picks, using a fixed radius.
 * copyColliders copies colliders onto a second hierarchy, pairing transforms by traversal index
 * and copying each one through CopyComponent. SolveCollisions turns capsules into world-space
 * segments with linefrom, finds their closest points with nearestpointsonlinesegments and
 * ClampPointToLine, and rotates parent transforms to push the capsules apart.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

public class CreateCollidersTool : MonoBehaviour
{
    /// <summary>
    /// Optional. When set, Create sizes capsules from this renderer's skin weights and TestSkin
    /// draws its per-bone bounds; when unset, Create falls back to defaultRadius.
    /// </summary>
    public SkinnedMeshRenderer skinnedMeshRenderer;
    /// <summary>
    /// Root that copyColliders writes into. Its transforms are paired with this object's by their
    /// position in GetComponentsInChildren order, so both trees need the same layout.
    /// </summary>
    public Transform copyDestination;
    /// <summary>
    /// Capsule radius used by MakeCollider when no skinned renderer is set.
    /// </summary>
    public float defaultRadius = 0.01f;

    /// <summary>
    /// The set that DoCollisions solves. Only capsule pairs get corrected, and only if they are not
    /// on the same transform, not roots, not siblings and not directly parent and child.
    /// </summary>
    public Collider[] collidersfortest;

    [Button]
    private void Create()
    {
        Debug.Log("Creating..");

        // GetComponentsInChildren includes this object's own transform, so the root can get a
        // collider too.
        var transforms = GetComponentsInChildren<Transform>();

        if (skinnedMeshRenderer)
        {
            var bounds = GetBoundsFromSkin(skinnedMeshRenderer);
            var bones = skinnedMeshRenderer.bones;

            foreach (var transform in transforms)
            {
                // Only transforms that are bones of the renderer get a collider, and the index
                // ties each one to its box, because GetBoundsFromSkin fills bounds in the same
                // order as bones.
                var index = Array.IndexOf(bones, transform);
                if (index >= 0)
                {
                    MakeColliderWithBounds(transform, bounds[index]);
                }
            }
        }
        else
        {
            foreach (var transform in transforms)
            {
                MakeCollider(transform, defaultRadius);
            }
        }
    }

    [Button]
    private void copyColliders()
    {
        var transformsFrom = GetComponentsInChildren<Transform>();
        var transformsTo = copyDestination.GetComponentsInChildren<Transform>();

        // Pairs are matched only by index, so the longer hierarchy's extra transforms are ignored.
        for (int i = 0; i < Mathf.Min(transformsFrom.Length, transformsTo.Length); i++)
        {
            var colliders = transformsFrom[i].GetComponents<Collider>();

            foreach (var collider in transformsTo[i].GetComponents<Collider>())
            {
                // DestroyImmediate removes the old colliders at once, so CopyComponent adds fresh
                // components instead of finding and reusing the old ones.
                DestroyImmediate(collider);
            }

            for (int j = 0; j < colliders.Length; j++)
            {
                this.CopyComponent(colliders[j], transformsTo[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Draws an oriented wire box for one second. The bounds are taken as local to a frame at
    /// position and rotation, so the center is rotated into world space; scale is not applied, and
    /// a magenta line links the pivot to the center.
    /// </summary>
    void DrawBox(Vector3 position, Quaternion rotation, Bounds bounds)
    {
        var center = position + rotation * bounds.center;

        Debug.DrawLine(position, center, Color.magenta, 1f);

        var extents = bounds.extents;

        // The eight corners are signed extents around the center. Each is rotated and offset
        // below, forming four edges on each x face plus four edges joining the faces.
        var bottomLeftFrontI = new Vector3(extents.x, -extents.y, -extents.z);
        var bottomRightFrontI = new Vector3(extents.x, -extents.y, extents.z);
        var topRightFrontI = new Vector3(extents.x, extents.y, extents.z);
        var topLeftFrontI = new Vector3(extents.x, extents.y, -extents.z);
        var bottomLeftBackI = new Vector3(-extents.x, -extents.y, -extents.z);
        var bottomRightBackI = new Vector3(-extents.x, -extents.y, extents.z);
        var topRightBackI = new Vector3(-extents.x, extents.y, extents.z);
        var topLeftBackI = new Vector3(-extents.x, extents.y, -extents.z);

        var color = Color.yellow;
        var time = 1f;

        Debug.DrawLine(center + (rotation * bottomLeftFrontI), center + (rotation * bottomRightFrontI), color, time);
        Debug.DrawLine(center + (rotation * bottomRightFrontI), center + (rotation * topRightFrontI), color, time);
        Debug.DrawLine(center + (rotation * topRightFrontI), center + (rotation * topLeftFrontI), color, time);
        Debug.DrawLine(center + (rotation * topLeftFrontI), center + (rotation * bottomLeftFrontI), color, time);

        Debug.DrawLine(center + (rotation * bottomLeftBackI), center + (rotation * bottomRightBackI), color, time);
        Debug.DrawLine(center + (rotation * bottomRightBackI), center + (rotation * topRightBackI), color, time);
        Debug.DrawLine(center + (rotation * topRightBackI), center + (rotation * topLeftBackI), color, time);
        Debug.DrawLine(center + (rotation * topLeftBackI), center + (rotation * bottomLeftBackI), color, time);

        Debug.DrawLine(center + (rotation * bottomLeftFrontI), center + (rotation * bottomLeftBackI), color, time);
        Debug.DrawLine(center + (rotation * bottomRightFrontI), center + (rotation * bottomRightBackI), color, time);
        Debug.DrawLine(center + (rotation * topRightFrontI), center + (rotation * topRightBackI), color, time);
        Debug.DrawLine(center + (rotation * topLeftFrontI), center + (rotation * topLeftBackI), color, time);
    }

    [Button]
    private void TestSkin()
    {
        // Does nothing without a renderer. Each bone's box is drawn at the bone's current world
        // pose.
        if (skinnedMeshRenderer)
        {
            var bounds = GetBoundsFromSkin(skinnedMeshRenderer);
            var transforms = skinnedMeshRenderer.bones;
            for (int i = 0; i < transforms.Length; i++)
            {
                DrawBox(transforms[i].position, transforms[i].rotation, bounds[i]);
            }
        }
    }


    [Button]
    private void DisableColliders()
    {
        var colliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (var collider in colliders)
        {
            collider.enabled = false;
        }
    }

    [Button]
    private void EnableColliders()
    {
        var colliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (var collider in colliders)
        {
            collider.enabled = true;
        }
    }

    public static Bounds[] GetBoundsFromSkin(SkinnedMeshRenderer skinnedMeshRenderer)
    {
        var bones = skinnedMeshRenderer.bones;

        var mesh = skinnedMeshRenderer.sharedMesh;
        // Bounds start zeroed at the origin, so Encapsulate always grows each box from the bone's
        // own pivot. A bone whose vertices span y 0.1 to 0.3 gets a box from 0 to 0.3, and a bone
        // with no qualifying vertex keeps a zero-size box at its pivot.
        var bounds = new Bounds[bones.Length];
        var vertices = mesh.vertices;
        // Must hold one entry per vertex, because the loop indexes it by vertex index.
        var boneWeights = mesh.boneWeights;
        var bindPoses = mesh.bindposes;

        for (int i = 0; i < vertices.Length; i++)
        {
            // A vertex counts only toward boneIndex0, and only when weight0 exceeds 0.5, so
            // vertices split evenly between bones are left out of every box.
            if (boneWeights[i].weight0 > 0.5f)
            {
                // The bind pose maps mesh space into the bone's local space, which is why the
                // result can be used as a collider center.
                var boneSpaceVertex = bindPoses[boneWeights[i].boneIndex0].MultiplyPoint(vertices[i]);
                bounds[boneWeights[i].boneIndex0].Encapsulate(boneSpaceVertex);
            }
        }

        return bounds;
    }

    private T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        // The runtime type, not T, decides what is added and copied, so a CapsuleCollider passed
        // as Collider is copied as a CapsuleCollider.
        System.Type type = original.GetType();
        // An existing component of that exact type is reused and overwritten rather than a second
        // one being added.
        Component copy = destination.GetComponent(type) as T;
        if (!copy)
        {
            copy = destination.AddComponent(type) as T;
        }
        // Copied fields can be restricted with BindingFlags
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            if (field.IsStatic) continue;
            field.SetValue(copy, field.GetValue(original));
        }

        var props = type.GetProperties();
        foreach (var prop in props)
        {
            // Every public property with a setter except name is copied, so values such as
            // enabled, isTrigger, center and radius carry over.
            if (prop.CanWrite && prop.CanWrite && prop.Name != "name")
                prop.SetValue(copy, prop.GetValue(original, null), null);
        }
        return copy as T;
    }

    /// <summary>
    /// Picks the child a capsule should reach toward: null for a leaf, or the only child when there
    /// is one. With several children it takes the first pass's match, else the second pass's, else
    /// child 0.
    /// </summary>
    private Transform ValidChild(Transform trans)
    {
        if (trans.childCount == 0)
        {
            return null;
        }
        if (trans.childCount == 1)
        {
            return trans.GetChild(0);
        }

        // The first pass requires a child on the same side as the parent (Left or Right), or a
        // Shoulder under a Spine, that also has children of its own, so leaf helpers lose to a
        // continuing limb.
        for (int i = 0; i < trans.childCount; i++)
        {
            var child = trans.GetChild(i);
            if (trans.name.Contains("Left") == true && child.name.Contains("Left") == false)
            {
                continue;
            }
            if (trans.name.Contains("Right") == true && child.name.Contains("Right") == false)
            {
                continue;
            }
            if (trans.name.Contains("Spine") == true && child.name.Contains("Shoulder") == false)
            {
                continue;
            }
            if (child.childCount > 0)
            {
                return child;
            }
        }

        for (int i = 0; i < trans.childCount; i++)
        {
            var child = trans.GetChild(i);
            // The second pass drops helper nodes by name, then applies the same side filter.
            if (child.name.Contains("0x"))
            {
                continue;
            }
            if (child.name.Contains("COM_"))
            {
                continue;
            }
            if (child.name.Contains("jack"))
            {
                continue;
            }
            if (child.name.Contains("CoordinateSystem"))
            {
                continue;
            }

            if (trans.name.Contains("Left") == true && child.name.Contains("Left") == false)
            {
                continue;
            }

            if (trans.name.Contains("Right") == true && child.name.Contains("Right") == false)
            {
                continue;
            }

            // The Neck, Thigh and Spine1 cases return the same child as the return that follows,
            // so this pass yields the first child that gets past the skips.
            if (trans.name.Contains("Spine") == true && child.name.Contains("Neck"))
            {
                return child;
            }

            if (trans.name.Contains("Hips") == true && child.name.Contains("Thigh") == true)
            {
                return child;
            }

            if (trans.name.Contains("Hips") == true && child.name.Contains("Spine1") == true)
            {
                return child;
            }

            return child;
        }
        // Reached only when every child was skipped in the second pass.
        return trans.GetChild(0);
    }
    /// <summary>
    /// Builds or updates a Y-axis capsule from this transform's pivot to the child chosen by
    /// ValidChild; because leaves return early, ValidChild never returns null here.
    /// </summary>
    private void MakeCollider(Transform transform, float radius)
    {
        // If you have children
        if (transform.childCount == 0)
        {
            return;
        }

        var capsule = transform.GetComponent<Collider>();

        // A transform that already has some other collider is left alone. GetComponent returns one
        // collider, so with several colliders only the first is checked.
        if (capsule != null && !(capsule is CapsuleCollider))
        {
            return;
        }

        // Do only if it is not just one child in the end of the chain. Also, dont do it for Co-Manipulation_DataPrimitive or COM_Ctrl_Limb_Elbow_Pivot
        if (transform.childCount > 0 && !transform.name.Contains("0x") && !transform.name.Contains("COM_") && !transform.name.Contains("jack"))
        {
            var length = 0.0f;

            var extra = 0.0f;

            var capsuleCollider = transform.GetComponent<CapsuleCollider>();

            if (capsuleCollider == null)
            {
                capsuleCollider = transform.gameObject.AddComponent<CapsuleCollider>();
            }

            var validChild = this.ValidChild(transform);

            // The height uses only the child's local y, while the center below uses the full
            // offset; direction 1 is Y.
            length = Mathf.Abs(validChild.localPosition.y);

            // This transform is always one of its parent's children, so the test holds whenever a
            // parent exists, and only a root capsule gets no extra length.
            if (transform.parent && transform.parent.childCount > 0)
            {
                extra = radius;
            }

            // Example: a child at local (0, 0.3, 0) with radius 0.01 gives length 0.3, extra 0.01,
            // center (0, 0.145, 0) and height 0.31. The capsule then runs from y -0.01 to 0.3,
            // reaching the child's pivot and extending one radius behind this one.
            capsuleCollider.center = (validChild.localPosition / 2.0f) - (validChild.localPosition.normalized * radius / 2.0f);
            capsuleCollider.height = length + extra;
            capsuleCollider.radius = radius;
            capsuleCollider.direction = 1;
        }
    }


    /// <summary>
    /// Fits a capsule to a bone's skin bounds, which are already in the bone's local space.
    /// </summary>
    private void MakeColliderWithBounds(Transform transform, Bounds bounds)
    {
        // If you have children
        if (transform.childCount == 0)
        {
            return;
        }

        var capsule = transform.GetComponent<Collider>();

        if (capsule != null && !(capsule is CapsuleCollider))
        {
            return;
        }

        var capsuleCollider = transform.GetComponent<CapsuleCollider>();

        if (capsuleCollider == null)
        {
            capsuleCollider = transform.gameObject.AddComponent<CapsuleCollider>();
        }


        var extents = bounds.extents;


        var length = 0.0f;
        var direction = 1;
        // Starts as a large sentinel so the first axis replaces it. The loop leaves the smallest
        // extent as the radius and the largest as the half-length.
        var radius = 99999f;

        for (int i = 0; i < 3; i++)
        {
            if (extents[i] < radius)
            {
                radius = extents[i];
            }

            // The strict comparison keeps the first axis on ties, and with all extents zero the
            // direction stays Y with height and radius 0. Example: extents (0.02, 0.15, 0.04) give
            // radius 0.02, direction 1 and height 0.3.
            if (extents[i] > length)
            {
                length = extents[i];
                direction = i;
            }
        }

        capsuleCollider.center = bounds.center;
        capsuleCollider.height = length * 2;
        capsuleCollider.radius = radius;
        capsuleCollider.direction = direction;
    }


    /// <summary>
    /// Clamps each coordinate separately into the axis-aligned box spanned by Start and End. A
    /// point already on their line lands on the segment, for example Start (0,0,0), End (1,1,0) and
    /// point (2,2,0) give (1,1,0). A point off the line only lands inside the box: (2,0.5,0) gives
    /// (1,0.5,0).
    /// </summary>
    public static Vector3 ClampPointToLine(Vector3 pointToClamp, Vector3 Start, Vector3 End)
    {
        Vector3 Result;
        double MinimumX, MinimumY, MinimumZ, MaximumX, MaximumY, MaximumZ;

        if (Start.x <= End.x)
        {
            MinimumX = Start.x;
            MaximumX = End.x;
        }
        else
        {
            MinimumX = End.x;
            MaximumX = Start.x;
        }

        if (Start.y <= End.y)
        {
            MinimumY = Start.y;
            MaximumY = End.y;
        }
        else
        {
            MinimumY = End.y;
            MaximumY = Start.y;
        }

        if (Start.z <= End.z)
        {
            MinimumZ = Start.z;
            MaximumZ = End.z;
        }
        else
        {
            MinimumZ = End.z;
            MaximumZ = Start.z;
        }

        Result.x = (float)(pointToClamp.x < MinimumX ? MinimumX : (pointToClamp.x > MaximumX ? MaximumX : pointToClamp.x));
        Result.y = (float)(pointToClamp.y < MinimumY ? MinimumY : (pointToClamp.y > MaximumY ? MaximumY : pointToClamp.y));
        Result.z = (float)(pointToClamp.z < MinimumZ ? MinimumZ : (pointToClamp.z > MaximumZ ? MaximumZ : pointToClamp.z));
        return Result;
    }

    public static void nearestpointsonlinesegments(Vector3 startA, Vector3 endA, Vector3 startB, Vector3 endB, out Vector3 pointA, out Vector3 pointB)
    {
        // Rotates space so that segment A runs along +Z with startA at the origin. Distance to A's
        // line then depends only on x and y.
        Quaternion toZAxis = Quaternion.FromToRotation(endA - startA, Vector3.forward);
        Quaternion backFromZAxis = Quaternion.Inverse(toZAxis);

        Vector3 compareVectorA = toZAxis * (startA);
        Vector3 compareVectorBStart = toZAxis * (startB) - compareVectorA;
        Vector3 compareVectorBEnd = toZAxis * (endB) - compareVectorA;

        // In the XY plane, delta runs from B's start to A's axis and deltaB is B's direction.
        // Delta's signed length along deltaB, mapped by InverseLerp onto 0..1, is the parameter of
        // B's point nearest A's axis; a zero deltaB (B parallel to A) gives 0, which is B's start.
        Vector3 delta = new Vector3(-compareVectorBStart.x, -compareVectorBStart.y);
        Vector3 deltaB = new Vector3(compareVectorBEnd.x - compareVectorBStart.x, compareVectorBEnd.y - compareVectorBStart.y);

        Vector3 projection = Vector3.Project(delta, deltaB);
        float sign = Mathf.Sign(Vector3.Dot(delta, deltaB));

        float normalBetween = Mathf.InverseLerp(0.0f, deltaB.magnitude, projection.magnitude * sign);
        Vector3 PointCorrected = Vector3.Lerp(compareVectorBStart, compareVectorBEnd, normalBetween);

        //Clamp between keypoints
        Vector3 pointAResult;
        Vector3 pointBResult;

        // When that point falls before startA, or past endA along Z, A's end is used, and B's
        // point becomes that end projected onto B's line and clamped into the segment.
        if (PointCorrected.z < 0)
        {

            pointAResult = startA;
            var projectionOn = (Vector3.Project((startA - startB), (endB - startB)) + startB);
            pointBResult = ClampPointToLine(projectionOn, startB, endB);
        }
        else if (PointCorrected.z > (endA - startA).magnitude)
        {
            pointAResult = endA;
            var projectionOn = (Vector3.Project((endA - endB), (startB - endB)) + endB);
            pointBResult = ClampPointToLine(projectionOn, startB, endB);
        }
        else
        {

            // Otherwise A's point sits at the same Z on its axis, and B's point is the corrected
            // point rotated back into world space.
            Vector3 vectorPointA = new Vector3(0, 0, PointCorrected.z);
            Vector3 pointANotClamped = startA + (backFromZAxis * vectorPointA);
            Vector3 pointBNotClamped = (startA + (backFromZAxis * PointCorrected));
            pointAResult = ClampPointToLine(pointANotClamped, startA, endA);
            pointBResult = ClampPointToLine(pointBNotClamped, startB, endB);
        }

        pointA = pointAResult;
        pointB = pointBResult;
    }

    /// <summary>
    /// Returns the world-space ends of the capsule's inner axis, which is its height minus both
    /// caps. Example: height 0.31, radius 0.01 and direction 1 give points 0.145 above and below
    /// the center along local Y, before TransformVector's scale. Any direction other than 1 or 2
    /// uses X.
    /// </summary>
    private Vector3[] linefrom(CapsuleCollider capsule)
    {
        Vector3 dir = Vector3.right;
        if (capsule.direction == 1)
        {
            dir = Vector3.up;
        }
        else if (capsule.direction == 2)
        {
            dir = Vector3.forward;
        }

        var height = capsule.height;
        var radius = capsule.radius;

        var extent = height - (radius * 2);

        var lineMiddle = capsule.transform.TransformPoint(capsule.center);

        var pointA = lineMiddle + capsule.transform.TransformVector(dir * extent / 2);
        var pointB = lineMiddle + capsule.transform.TransformVector(-dir * extent / 2);

        return new Vector3[] { pointA, pointB };
    }

    /// <summary>
    /// Each pass visits every ordered pair once, so an overlapping pair is corrected twice per
    /// pass, once from each side.
    /// </summary>
    private void SolveCollisions(Collider[] colliders, int iterations)
    {
        // While this is off, transform changes are not synced to physics automatically. It is set
        // back to true at the end whatever its earlier value was.
        Physics.autoSyncTransforms = false;

        for (int i = 0; i < iterations; i++)
        {
            for (int iB = 0; iB < colliders.Length; iB++)
            {
                for (int iA = 0; iA < colliders.Length; iA++)
                {
                    var transformA = colliders[iA].transform;

                    var transformB = colliders[iB].transform;

                    if (iB == iA) continue;
                    if (transformA == transformB) continue;
                    if (transformB.parent == transformA) continue;
                    if (transformA.parent == transformB) continue;
                    if (transformA.parent == transformB.parent) continue;
                    // Correction turns each collider's parent, so root colliders are skipped here.
                    if (transformA.parent == null || transformB.parent == null) continue;

                    // A cheap bounding-box test that runs before the segment math.
                    if (!colliders[iA].bounds.Intersects(colliders[iB].bounds))
                    {
                        continue; //don't do it.
                    }

                    if (!(colliders[iA] is CapsuleCollider) || !(colliders[iB] is CapsuleCollider)) continue;

                    var objectBLine = linefrom(colliders[iB] as CapsuleCollider);
                    var objectALine = linefrom(colliders[iA] as CapsuleCollider);

                    Vector3 pointA;
                    Vector3 pointB;

                    // B's line goes first, so pointA lies on B's axis and pointB on A's; the
                    // radius names below follow that swap.
                    nearestpointsonlinesegments(objectBLine[0], objectBLine[1], objectALine[0], objectALine[1], out pointA, out pointB);

                    //Distance correction

                    var capsuleRadiusA = (colliders[iB] as CapsuleCollider).radius; 
                    var capsuleRadiusB = (colliders[iA] as CapsuleCollider).radius;

                    var distance = (pointB - pointA).magnitude;

                    if (distance >= (capsuleRadiusA + capsuleRadiusB))
                    {
                        //Are not colliding. On next solve we will try lessen this danger.
                        continue;
                    }

                    //Rotate objectA and objectB

                    var negativeDistance = distance - capsuleRadiusA - capsuleRadiusB;

                    // negativeDistance is the overlap as a negative number, and extraDir points
                    // from pointA toward pointB with half the overlap as its length. For example,
                    // distance 0.01 with two radii of 0.01 gives a vector of length 0.005.
                    var extraDir = (pointA - pointB).normalized * negativeDistance / 2;


                    // Colliders at the root have no parent and were skipped above.
                    var posB = colliders[iB].transform.parent.position;
                    var normalPresentedA = pointA - posB;
                    // Turns B's parent about its pivot so that its direction to pointA aims at
                    // pointA minus extraDir, away from pointB. qAB does the same for A's parent,
                    // aiming at pointB plus extraDir, away from pointA.
                    var qAA = Quaternion.FromToRotation(normalPresentedA, normalPresentedA - extraDir);

                    var posA = colliders[iA].transform.parent.position;
                    var normalPresentedB = pointB - posA;
                    var qAB = Quaternion.FromToRotation(normalPresentedB, normalPresentedB + extraDir);


                    // If B lies under A, turning A's parent would also carry B, so only B's parent
                    // turns; the reverse case is handled the same way. Otherwise both parents
                    // turn, each by half the overlap.
                    if(transformB.IsChildOf(transformA))
                    {
                        transformB.parent.rotation = qAA * colliders[iB].transform.parent.rotation;
                    }
                    else if(transformA.IsChildOf(transformB))
                    {
                        transformA.parent.rotation = qAB * colliders[iA].transform.parent.rotation;
                    }
                    else
                    {
                        colliders[iB].transform.parent.rotation = qAA * colliders[iB].transform.parent.rotation;
                        colliders[iA].transform.parent.rotation = qAB * colliders[iA].transform.parent.rotation;
                    }
                }
            }
        }

        Physics.autoSyncTransforms = true;
    }

    void Start()
    {
    }

    [ContextMenu("DoCollisions"), Sirenix.OdinInspector.Button]
    public void DoCollisions()
    {
        // Three passes over collidersfortest.
        SolveCollisions(collidersfortest, 3);
    }
}
