using static Jalvorix.Physics;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Keeps a character grounded by anchoring it to one collider's lowest contact point. Init
    /// gathers every Collider under root into a ColliderandPoint set, picks the hip (humanoid Hips
    /// or else root) and records an anchor. Each Update moves the hip so the anchor collider
    /// returns to the stored anchor, then takes the currently lowest collider as the next anchor
    /// and shifts the hip vertically. Variants choose the anchor by side or by index, and
    /// HipPositionWithMask measures drift of named colliders. Init must run before any other call.
    /// </summary>
    public class Monkey
    {
        public Transform root;
        public Transform hip;

        public Collider[] colliders;
        ColliderandPoint[] collidersets;

        /// <summary>
        /// The anchor: the chosen collider's contact point in world space, with y flattened to 0 or
        /// eased toward 0 depending on the update used.
        /// </summary>
        Vector3 monkeyPosition;
        int monkeyIndex = 0;
        bool initialized = false;

        public Monkey(Transform setRoot)
        {
            Init(setRoot);
        }

        public void Init (Transform setRoot)
        {
            root = setRoot;
            Init();
        }

        public void Init()
        {
            // Indices into collidersets follow the GetComponentsInChildren order of root and its
            // children.
            colliders = root.GetComponentsInChildren<Collider>();
            collidersets = new ColliderandPoint[colliders.Length];
            for (int i = 0; i < colliders.Length; i++)
            {
                collidersets[i].collider = colliders[i];
                collidersets[i].UpdateToLowestPoint();
            }
            Animator animator = root.GetComponent<Animator>();
            // Without a humanoid Animator, root itself is moved.
            if (animator && animator.isHuman)
            {
                hip = animator.GetBoneTransform(HumanBodyBones.Hips);
            }
            else
            {
                hip = root;
            }

            ZeroPosition();
            initialized = true;
        }

        public void ZeroPosition ()
        {
            // Centres the hip over the origin horizontally, keeps its height, then records the
            // anchor.
            ZeroPosition(new Vector3(0, hip.position.y, 0));
        }

        public void ZeroPosition (Vector3 pos) {
            hip.position = pos;
            MonkeyThisPosition();
        }
        
        public void MonkeyThisPosition ()
        {
            // With no colliders, the anchor keeps its previous value.
            if (collidersets.Length > 0)
            {
                collidersets[monkeyIndex].UpdateToLowestPoint();
                monkeyPosition = collidersets[monkeyIndex].worldPoint;
                monkeyPosition.y = 0;
            }
        }

        public void MonkeyGround()
        {
            monkeyPosition.y = 0;
        }

        public void DrawDebugMonkey ()
        {
            if (collidersets.Length == 0 )
            {
                Debug.Log("This monkey has no colliders");
                return;
            }
            Debug.DrawRay(collidersets[monkeyIndex].worldPoint, Vector3.up * 0.1f, Color.green);
        }

        /// <summary>
        /// Refreshes every point first so the choice reflects the current pose.
        /// </summary>
        public int LowestCurrentCollider ()
        {
            Vector3[] lowestPoints = new Vector3[collidersets.Length];
            for (int i = 0; i < lowestPoints.Length; i++)
            {
                collidersets[i].UpdateToLowestPoint();
                lowestPoints[i] = collidersets[i].worldPoint;
            }
            return lowestVectorIndex(lowestPoints);
        }

        public int LowestCurrentColliderBiased(string contains, bool updatepoint =true)
        {
            Vector3[] lowestPoints = new Vector3[collidersets.Length];
            for (int i = 0; i < lowestPoints.Length; i++)
            {
                if(updatepoint)
                    collidersets[i].UpdateToLowestPoint();
                if (collidersets[i].collider.name.Contains(contains))
                {
                    lowestPoints[i] = collidersets[i].worldPoint;
                }
                else
                {
                    // Non-matching colliders are parked 1000 units up so that any matching one
                    // wins. With updatepoint false, the stored points are compared as they are.
                    lowestPoints[i] = Vector3.up*1000;
                }
            }
            return lowestVectorIndex(lowestPoints);
        }

        /// <summary>
        /// Returns the lowest collider whose name contains name; when none match, it returns 0, the
        /// first collider.
        /// </summary>
        public int ColliderWithName(string name)
        {
            int index = 0;
            float lowestfound = 10000000;
            for (int i = 0; i < collidersets.Length; i++)
            {
                if (collidersets[i].collider.name.Contains(name))
                {
                    float pointheight = collidersets[i].GetLowestPoint().y;
                    if (pointheight < lowestfound)
                    {
                        lowestfound = pointheight;
                        index = i;
                    }
                }
            }
            return index;
        }

        //Guaranteed floor
        public void Floor()
        {
            Vector3 root = hip.position;
            int index = LowestCurrentCollider();
            collidersets[index].UpdateToLowestPoint();
            monkeyPosition = collidersets[index].worldPoint;
            // Lowers the hip by the lowest point's height, e.g. a point at y 0.05 drops the hip
            // 0.05 so that point sits at y 0.
            root.y -= monkeyPosition.y;
            hip.position = root;
        }

        public void Update()
        {
            if (collidersets.Length == 0)
            {
                return;
            }
            Vector3 hippositionOld = collidersets[monkeyIndex].worldPoint;
            // Gap between the stored anchor and the anchor collider's recorded point; adding it to
            // the hip carries the character back onto the anchor.
            Vector3 worldOffset = monkeyPosition - hippositionOld;
            hip.position += worldOffset;
            int index = LowestCurrentCollider();
            monkeyPosition = collidersets[index].worldPoint;
            Vector3 position = hip.position;
            // Eases the new anchor height toward 0 by 3% per call, and the hip rises by that same
            // amount. For example, a lowest point at 0.1 stores 0.097 and raises the hip 0.097.
            // Below -0.2 the height becomes 0 and the hip gets no vertical shift.
            monkeyPosition.y *= 0.97f;
            if (monkeyPosition.y < -0.2f)
            {
                monkeyPosition.y = 0;
            }
            position.y += monkeyPosition.y;
            hip.position = position;
            monkeyIndex = index;
        }

        public void UpdateSpecial(int LatheralSelect=0)
        {
            if (collidersets.Length == 0)
            {
                return;
            }
            Vector3 hippositionOld = collidersets[monkeyIndex].worldPoint;
            Vector3 worldOffset = monkeyPosition - hippositionOld;
            hip.position += worldOffset;
            // LatheralSelect 0 limits the choice to names containing "Left"; any other value
            // limits it to "Right".
            int index = LowestCurrentColliderBiased((LatheralSelect==0) ? "Left" : "Right");
            monkeyPosition = collidersets[index].worldPoint;
            Vector3 position = hip.position;
            // Forcing the height to 0 makes the y addition below leave the hip height unchanged.
            monkeyPosition.y = 0;
            position.y += monkeyPosition.y;
            hip.position = position;
            monkeyIndex = index;
        }

        /// <summary>
        /// testindex is not range-checked and must be a valid index into collidersets.
        /// </summary>
        public void UpdateForced(int testindex)
        {
            if (collidersets.Length == 0)
            {
                return;
            }
            Vector3 hippositionOld = collidersets[monkeyIndex].worldPoint;
            Vector3 worldOffset = monkeyPosition - hippositionOld;
            hip.position += worldOffset;
            monkeyPosition = collidersets[testindex].worldPoint;
            Vector3 position = hip.position;
            monkeyPosition.y = 0;
            position.y += monkeyPosition.y;
            hip.position = position;
            monkeyIndex = testindex;
        }

        /// <summary>
        /// For each name, finds its lowest matching collider and measures its move since the stored
        /// point. The horizontal part is drift from that point; because the stored point is
        /// flattened, the vertical part equals the refreshed height. Returns the mean over all
        /// names, or zero with no colliders or no names.
        /// </summary>
        public Vector3 HipPositionWithMask(string[] locked, bool storepoint= false)
        {
            Vector3 averageWorldOffset = Vector3.zero;
            if (collidersets.Length == 0 || locked.Length==0)
            {
                return averageWorldOffset;
            }
            Vector3 holdHip = hip.position;
            for (int i = 0; i < locked.Length; i++)
            {
                int index = ColliderWithName(locked[i]);
                Vector3 previouspoint = collidersets[index].getPreviousPoint();
                previouspoint.y = 0;
                Vector3 worldpointPrior = collidersets[index].worldPoint;
                collidersets[index].UpdateToLowestPoint();
                Vector3 worldpointNew = collidersets[index].worldPoint;
                Vector3 deltaWorldVert = new Vector3(0, worldpointNew.y - worldpointPrior.y, 0);
                Vector3 deltaWorld = worldpointPrior - previouspoint+ deltaWorldVert;
                averageWorldOffset += deltaWorld;
                if (storepoint)
                {
                    // Shifts the hip back by the measured offset only while storing, so the stored
                    // point excludes this frame's drift, then restores the hip.
                    hip.position = holdHip - deltaWorld;
                    collidersets[index].StorePoint();
                    hip.position = holdHip;
                }
                
            }
            return averageWorldOffset/locked.Length;
        }

        public Vector3 LowestContactPointContaining(string search)
        {
            int index = ColliderWithName(search);
            return collidersets[index].GetLowestPoint();
        }

        public Vector3 LowestContactCenterContaining(string search)
        {
            int index =  ColliderWithName(search);
            return collidersets[index].GetCenterOfGravity();
        }

        public void StorePoints()
        {
            for (int i = 0; i < collidersets.Length; i++)
            {
                collidersets[i].StorePoint();
            }
        }

        public void DrawGizmos()
        {
            // Draws only in the editor outside play mode, and only after Init.
            if (Application.isPlaying)
            {
                return;
            }
            if (!initialized)
            {
                return;
            }
            Gizmos.color = Color.yellow;
            // Only colliders on the hip's own GameObject are used, not those on children; this
            // local array shadows the field.
            Collider[] colliders = hip.GetComponents<Collider>();
            foreach (var collider in colliders)
            {
                Vector3 lowestpoint = LowestPointOnCollider(collider);
                Gizmos.DrawLine(root.transform.position, lowestpoint);
            }
        }
    }
}
