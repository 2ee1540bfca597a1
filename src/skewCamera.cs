/*
 * Turns the camera into an off-axis view of a frame fixed to target. Before each render it copies
 * target's rotation and shifts the projection by the camera's sideways and vertical offset in
 * target space, so the frame at target fills the screen. lockHeight, the clip options and the
 * static doIt flag adjust or stop this, and gizmos draw the frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class skewCamera : MonoBehaviour
{

    public float screenHeight = 30;


    private Camera _camera;

    public Transform target;

    public bool clipFarPlaneToTarget;
    public bool clipNearPlaneToTarget;

    public bool lockHeight;

    float horzShift;
    float vertShift;

    Camera mycamera
    {
        get
        {
            if(_camera == null)
            {
                _camera = GetComponent<Camera>();
            }
            return _camera;
            
        }
    }

    void OnDrawGizmos()
    {
        if (target == null)
        {
            return;
        }

        Vector3 campos = transform.position;
        Vector3 tarpos = target.position;

        Gizmos.DrawLine(campos,tarpos);

        float halfHeight;
        float halfWidth;

        // The camera's depth along target's forward is the distance at which the frame is sized.
        float dist = target.InverseTransformPoint(campos).z;

        float fov = mycamera.fieldOfView;

        halfHeight = Mathf.Tan(0.5F * Mathf.Deg2Rad * fov) * dist;
        halfWidth = halfHeight * (1f * Screen.width / Screen.height);
        halfWidth = halfHeight * mycamera.aspect;

        Vector3 top = halfHeight * Vector3.up;
        Vector3 bot = halfHeight * Vector3.down;
        Vector3 left = halfWidth * Vector3.left;
        Vector3 right = halfWidth * Vector3.right;


        Gizmos.DrawLine(tarpos + target.rotation * (top + left), tarpos + target.rotation * (top + right));
        Gizmos.DrawLine(tarpos + target.rotation * (bot + left), tarpos + target.rotation * (bot + right));

        Gizmos.DrawLine(tarpos + target.rotation * (top + left), tarpos + target.rotation * (bot + left));
        Gizmos.DrawLine(tarpos + target.rotation * (top + right), tarpos + target.rotation * (bot + right));

        Gizmos.DrawLine(tarpos + target.rotation * (top + left), tarpos + target.rotation * (bot + right));
        Gizmos.DrawLine(tarpos + target.rotation * (top + right), tarpos + target.rotation * (bot + left));
    }

    public static bool doIt = true;

    void OnPreCull()
    {
    }

    void OnPreRender()
    {
        UpdateCamera();
    }

    void OnPostRender()
    {
    }

    void UpdateCamera()
    {
        if(doIt==false || target == null)
        {
            return;
        }

        Vector3 campos = transform.position;
        Vector3 tarpos = target.position;

        float halfHeight;
        float halfWidth;

        Vector3 relative = target.InverseTransformPoint(campos);

        float dist = relative.z;

        if (lockHeight)
        {
            // Solves tan(fov/2)*dist = screenHeight, so screenHeight is the frame's half-height:
            // at distance 30, a half-height of 30 gives a 90 degree field of view.
            mycamera.fieldOfView = Mathf.Abs(Mathf.Atan(screenHeight / dist) * 2 / Mathf.Deg2Rad);
        }

        float fov = mycamera.fieldOfView;

        transform.rotation = target.rotation;

        halfHeight = Mathf.Tan(0.5F * Mathf.Deg2Rad * fov) * dist;

        halfWidth = halfHeight * (1f * Screen.width / Screen.height);

        // Each shift is the offset as a fraction of the half-extent; with fov 60 and dist 10,
        // halfHeight is about 5.77, so a camera 2 units up gives a vertical shift of about 0.35.
        horzShift = relative.x / (halfWidth);
        vertShift = relative.y / (halfHeight);


        // The near-plane option wins when both are set, and the other plane is kept at least 1
        // unit away.
        if (clipNearPlaneToTarget)
        {
            mycamera.nearClipPlane = Mathf.Abs(dist);
            mycamera.farClipPlane = Mathf.Max(mycamera.farClipPlane, mycamera.nearClipPlane+1);
        }
        else if (clipFarPlaneToTarget)
        {
            mycamera.farClipPlane = Mathf.Abs(dist);
            mycamera.nearClipPlane = Mathf.Min(mycamera.farClipPlane-1, mycamera.nearClipPlane);
        }

        // Resetting first rebuilds the projection from the current field of view and clip planes,
        // so shifts from earlier frames do not carry over.
        mycamera.ResetProjectionMatrix();

        Matrix4x4 newproj = mycamera.projectionMatrix;

        newproj[0, 2] = horzShift;
        newproj[1, 2] = vertShift;

        mycamera.projectionMatrix = newproj;

        if (!lockHeight)
        {
            // Tracking the current half-height lets lockHeight keep the present framing when it is
            // switched on.
            screenHeight = Mathf.Abs(halfHeight);
        }
    }
}
