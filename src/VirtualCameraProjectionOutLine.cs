/*
 * Draws the ground footprint of a virtual camera's view. Update redraws only when the transform's
 * position or rotation has changed since the last frame. It builds a fan of points at height
 * Level, draws it as a yellow polygon, fills a separate projection object with a mesh of it, and
 * passes the same points to an optional LineRenderer. OutlineOnLevel instead clips the four
 * frustum corner rays against a horizontal plane and fills the gaps between corners that hit and
 * corners that miss. The projection object is created on demand and destroyed with this component.
 */
using System.Collections.Generic;
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class VirtualCameraProjectionOutLine : MonoBehaviour
{
    public Transform projection;

    /// <summary>
    /// Last seen transform state; Update compares against these to skip frames where nothing moved.
    /// </summary>
    Vector3 position;
    Vector3 rotation;

	void Start ()
    {
		if (projection)
        {
            // Moves an assigned projection to one unit below the origin until the first outline is
            // built.
            projection.position = Vector3.down;        // keep hidden
        }
    }

	Vector3[] OutlineOnLevel(float level = 0)
    {
        // Half-angle tangents scaled by Range: with a 150° width, a 110° pitch and Range 5, wide ≈
        // 18.66 and pitch ≈ 7.14, giving guide (18.66, 7.14, 5).
        float wide = Mathf.Tan(WideAngle / 2f * Mathf.Deg2Rad) * Range;
        float pitch = Mathf.Tan(PitchAngle / 2f * Mathf.Deg2Rad) * Range;

        Vector3 guide = new Vector3(wide, pitch, Range);

        // instance at camera
        Vector3 tp = transform.position;

        Quaternion rotation = transform.rotation;       // camera rotation local to world
        Quaternion iRotation = Quaternion.Inverse(rotation);        // world to local space

        // FOV guides
        Vector3 up = rotation * guide;
        // The four corner directions differ only in the signs of guide.x and guide.y before being
        // rotated into world space.
        Vector3 right = rotation * new Vector3(-guide.x, guide.y, guide.z);
        Vector3 down = rotation * new Vector3(guide.x, -guide.y, guide.z);
        Vector3 left = rotation * new Vector3(-guide.x, -guide.y, guide.z);
        Debug.DrawLine(tp, tp + up);
        Debug.DrawLine(tp, tp + right);
        Debug.DrawLine(tp, tp + down);
        Debug.DrawLine(tp, tp + left);
        Debug.DrawLine(tp + up, tp + right);
        Debug.DrawLine(tp + right, tp + left);
        Debug.DrawLine(tp + left, tp + down);
        Debug.DrawLine(tp + down, tp + up);

        // level
        Plane plane = new Plane(Vector3.up, Vector3.up * level);
        
        // Corners are stored as 0 down, 1 up, 2 right, 3 left, and the loops below treat index ±1
        // modulo 4 as neighbours.
        CornerTrace[] ct = new CornerTrace[4];
        ct[1].ray = new Ray(tp, up);
        ct[2].ray = new Ray(tp, right);
        ct[3].ray = new Ray(tp, left);
        ct[0].ray = new Ray(tp, down);

        for (int i = 0; i < 4; i++)
        {
            float hitDist;
            // Raycast succeeds only when the ray meets the plane ahead of its origin; position is
            // then set, but hit is true only when that point lies within Range.
            if (plane.Raycast(ct[i].ray, out hitDist))
            {
                if (hitDist < Range)
                ct[i].hit = true;

                ct[i].position = ct[i].ray.GetPoint(hitDist);
            }
        }

        // make sure result is always a good poly by adding points in between fov corners
        List<Vector3> points2 = new List<Vector3>();
        for (int i = 0; i < 4; i++)
        {
            // cw and ccw wrap around: for i = 0, cw is 1 and ccw is 3.
            int cw = (i + 1) % 4;
            int ccw = (i + 3) % 4;
            if (ct[i].hit)
            {
                points2.Add(ct[i].position);
            }

            if (!ct[i].hit)
            {
                // For a corner that misses, each neighbour that hit adds the point where the line
                // between the two corners' far points, at Range, crosses the plane.
                foreach (int j in new int[] { ccw, cw })
                {
                    if (ct[j].hit)
                    {
                        Vector3 o = ct[j].ray.GetPoint(Range);
                        Vector3 d = ct[i].ray.GetPoint(Range);

                        Ray r = new Ray(o, d - o);
                        float hitDist;
                        if (plane.Raycast(r, out hitDist))
                        {
                            Vector3 p = r.GetPoint(hitDist);

                            Vector3 side = rotation * Vector3.down;

                            // Only when coming from the clockwise neighbour, and once a point
                            // already exists, up to 23 points are inserted between the last point
                            // and the crossing.
                            if (j == cw && points2.Count > 0)
                            {
                                Vector3 o2 = points2[points2.Count - 1];
                                Vector3 c1 = iRotation * (o2 - tp);
                                Vector3 c2 = iRotation * (p - tp);

                                Debug.DrawLine(tp + rotation * c1, (tp + rotation * c1 + tp + rotation * c2) / 2f);

                                // Working in camera-local space with y zeroed, the fill
                                // interpolates direction by Slerp and length by Lerp.
                                c1.y = 0f;
                                c2.y = 0f;

                                float m1 = c1.magnitude;
                                float m2 = c2.magnitude;

                                int steps = 25;

                                for (int ii = 0; ii < steps - 2; ii++)
                                {
                                    // idx runs from 1/24 to 23/24 in steps of 1/24, leaving both
                                    // ends to the points already there.
                                    float idx = (ii + 1f) / (steps - 1f);

                                    Vector3 a = Vector3.Slerp(c1, c2, idx);
                                    float m = Mathf.Lerp(m1, m2, idx);

                                    Vector3 px = tp + rotation * a.normalized * m;

                                    float hitDistSlerp;
                                    // Each filled point is dropped onto the plane along the
                                    // camera's down axis, starting a quarter of guide.y back so
                                    // that points slightly past the plane still hit; points whose
                                    // ray misses are left out.
                                    Ray rSlerp = new Ray(px - side.normalized * guide.y / 4f, side);
                                    
                                    Debug.DrawRay(rSlerp.origin, rSlerp.direction * guide.y / 2f);

                                    if (plane.Raycast(rSlerp, out hitDistSlerp))
                                    {
                                        px = rSlerp.GetPoint(hitDistSlerp);
                                        points2.Add(px);
                                    }
                                }
                            }

                            points2.Add(p);
                            Debug.DrawRay(p, Vector3.up, j == cw ? Color.red : Color.magenta);
                        }
                    }
                }
            }
        }

        return points2.ToArray();
    }

    Vector3[] OutLineSimple()
    {
        Vector3 pos = transform.position;
        // The fan lies flat at height Level, directly under the camera.
        pos.y = Level;

        // Point 0 is the apex under the camera; points 1 to 63 lie on an arc Range away.
        Vector3[] points = new Vector3[64];

        float dist = Range;
        Vector3 forward = transform.forward;
        // forward is flattened onto the ground; a camera pointing straight up or down leaves a
        // zero vector after Normalize, which puts every arc point on the apex.
        forward.y = 0;
        forward.Normalize();
        forward *= dist;

        for (int i = 0; i < points.Length - 1; i++)
        {
            // The angle starts at -WideAngle/2 and advances WideAngle/64 per point: with 150°,
            // that gives -75°, about -72.66°, and so on.
            float angle = Mathf.Lerp(-WideAngle / 2f, WideAngle / 2f, (float)i / points.Length);
            points[i + 1] = pos + Quaternion.AngleAxis(angle, Vector3.up) * forward;
        }

        points[0] = pos;

        return points;
    }

    private void OnEnable()
    {
        // A position the transform is unlikely to hold makes the next Update redraw.
        position = Vector3.down;        // dumb limbo shitting position
    }

    private void Update()
    {
        if ((transform.position != position) || (transform.eulerAngles != rotation))
        {
            position = transform.position;
            rotation = transform.eulerAngles;
        }
        else
        {
            return;
        }

        Debug.Log("updateing");

        Vector3[] points = OutLineSimple();

        Draw.Polygon(points, Color.yellow);

        // The projection object is created the first time an outline is drawn.
        if (projection == null)
        {
            projection = new GameObject("projection").transform;
            projection.gameObject.AddComponent<MeshFilter>();
            projection.gameObject.AddComponent<MeshRenderer>();
        }

        // Fewer than three points cannot form a polygon, so the fill is hidden.
        if (points.Length < 3)
        {
            projection.gameObject.SetActive(false);
            return;
        }
        projection.gameObject.SetActive(true);

        MeshFilter mf = projection.GetComponentPerformance<MeshFilter>();
        if (mf)
        {
            // The outline points are in world space, so the projection gets an identity transform
            // to put the mesh where the points are.
            projection.position = Vector3.zero;
            projection.rotation = Quaternion.identity;
            projection.localScale = Vector3.one;

            Mesh polyMesh = PolygonTester.Polygon(points);
            mf.sharedMesh = polyMesh;

            MeshRenderer mr = projection.GetComponentPerformance<MeshRenderer>();
            if (mr)
            {
                mr.enabled = true;
            }
        }

        // The LineRenderer is optional; without one, only the polygon and the mesh show.
        LineRenderer lr = this.GetComponentPerformance<LineRenderer>();
        if (lr)
        {
            lr.positionCount = points.Length;
            lr.SetPositions(points);
            lr.enabled = true;
        }
    }

    void OnDestroy()
    {
        // The projection, whether assigned or created here, is destroyed together with this
        // component.
        if (projection != null)
            Destroy(projection.gameObject);
    }

    /// <summary>
    /// Defaults: a 150° horizontal and 110° vertical view, 5 units of range, and an outline 0.01
    /// above the ground.
    /// </summary>
    public float WideAngle = 150;
    public float PitchAngle = 110;
    public float Range = 5;
    public float Level = 0.01f;

    struct CornerTrace
    {
        public Ray ray;
        public bool hit;
        public Vector3 position;
    }
}
