/*
 * Turns a sphere collider's transform like a grabbable globe, seen through a camera whose render
 * texture fills a UI rect. Each frame Update asks SphereHit for the surface point under the mouse.
 * A press stores that point in the sphere's local space, and while the button is held the sphere
 * rotates so the stored point follows the cursor, either freely or turntable style. After release
 * the last drag keeps it spinning with decaying speed. The scroll wheel moves it between the
 * camera's clip planes, and GoTo eases given coordinates round to face the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobePick : MonoBehaviour
{
    public RectTransform _rectTransform;
    public SphereCollider _Sphere;
    public Camera _camera;
    public Text _text;

    [Range(0f, 1f)]
    public float _Zoom;

    public bool TurnTableMode = false;

    public float Damping=1;

    public bool releaseOnExit=false;

    /// <summary>
    /// Grabbed point in the sphere's local space, set on mouse press; pickRay draws a debug ray
    /// outward from it.
    /// </summary>
    private Vector3 currentLocalPick = Vector3.forward;
    private Transform handle;
    public Vector2 lastClick;
    /// <summary>
    /// True from a press on the sphere until release; while true, the coasting spin and GoTo are
    /// suspended.
    /// </summary>
    private bool grab = false;
    private bool _goto;
    private Vector3 gotoPosition;
    private Quaternion rotationLeftover;
    /// <summary>
    /// Axis of the spin left after a drag, set while dragging and used once grab is false.
    /// </summary>
    private Vector3 rotaionAxis;
    private float speed;

    void Start()
    {
        handle = _Sphere.gameObject.transform;

    }

    public void GoTo(Vector2 coords)
    {
        gotoPosition = LocalPositionFromCoords(coords);
        _goto = true;
    }

    public Vector3 LocalPositionFromCoords(Vector2 longtitude_latitude)
    {
        // Latitude tilts forward toward +Y about the left axis, then longitude turns it about the
        // down axis toward -X, at the collider radius. Example: (90, 0) gives (-r, 0, 0) and (0,
        // 90) gives (0, r, 0).
        Vector3 position = ((Quaternion.AngleAxis(longtitude_latitude.y, Vector3.left)) * Vector3.forward) * _Sphere.radius;
        return ((Quaternion.AngleAxis(longtitude_latitude.x, Vector3.down)) * position);
    }

    public Vector3 WorldPositionFromCoords(Vector2 longtitude_latitude)
    {
        Vector3 localposition = LocalPositionFromCoords(longtitude_latitude);
        return handle.TransformPoint(localposition);
    }

    /// <summary>
    /// Reverses LocalPositionFromCoords, ignoring radius: latitude is 90 minus the angle from +Y,
    /// and longitude is the horizontal angle from +Z, positive toward -X. Example: (-1, 0, 0) gives
    /// (90, 0). At a pole the flattened vector is zero, so longitude comes out as 90.
    /// </summary>
    private static Vector2 CoordsOfSphere(Vector3 localposition)
    {
        localposition = localposition.normalized;
        float Latitude = 90.0f - (Mathf.Acos(Vector3.Dot(Vector3.up, localposition)) * Mathf.Rad2Deg);
        localposition.y = 0;
        localposition = localposition.normalized;
        float Longtitude = Mathf.Acos(Vector3.Dot(Vector3.forward, localposition)) * Mathf.Rad2Deg;
        float sign = Mathf.Sign(Vector3.Dot(Vector3.left, localposition));

        return new Vector2(Longtitude * sign, Latitude);
    }

    private static Vector3 worldSurfacePositionOf(SphereCollider sphere, Ray ray)
    {
        if (sphere.Raycast(ray, out RaycastHit hit, System.Single.MaxValue))
        {
            return hit.point;
        }

        // On a miss, the point one center distance along the ray is moved onto the collider with
        // ClosestPoint.
        Vector3 pointalongray = ray.origin + (ray.direction.normalized * Vector3.Distance(ray.origin, sphere.transform.position));
        return sphere.ClosestPoint(pointalongray);
    }

    private static Vector3 localPositionOf(Transform transform, Vector3 worldposition)
    {
        return transform.InverseTransformPoint(worldposition);
    }

    private Ray Trace(Vector2 screenspace)
    {
        return _camera.ScreenPointToRay(screenspace);
    }

    private Vector2 positionInRect(RectTransform rectTransform)
    {
        return Vector2.zero;
    }

    private bool SphereHit(out Vector3 surfacepoint)
    {
        bool _return = RectTransformUtility.
                            ScreenPointToLocalPointInRectangle(_rectTransform, Input.mousePosition
                                                                                , null
                                                                                , out Vector2 positionInRectTransform);

        if (_return)
        {
            Vector2 size = _rectTransform.sizeDelta;

            // Dividing by size spans 0 to 1 across the rect only when its pivot is at the
            // lower-left corner.
            Vector3 ndctexturePosition = new Vector2(positionInRectTransform.x / size.x, positionInRectTransform.y / size.y);

            // While grabbed with releaseOnExit off, the bounds test is skipped, so a drag
            // continues after the cursor leaves the rect.
            if ((grab && !releaseOnExit) || !(ndctexturePosition.x < 0 || ndctexturePosition.y < 0 || ndctexturePosition.x > 1 || ndctexturePosition.y > 1))
            {
                // Scales to render texture pixels so ScreenPointToRay treats them as the camera's
                // own screen point, which needs a targetTexture.
                Vector2 texturePosition = new Vector2(ndctexturePosition.x * _camera.targetTexture.width, ndctexturePosition.y * _camera.targetTexture.height);

                Ray tracethrough = _camera.ScreenPointToRay(texturePosition);
                Debug.DrawRay(tracethrough.origin, tracethrough.direction, Color.yellow);

                if (_Sphere.Raycast(tracethrough, out RaycastHit raycastHit, System.Single.MaxValue))
                {
                    surfacepoint = raycastHit.point;
                    return true;
                }
            }
        }

        surfacepoint = Vector3.zero;
        return false;
    }

    private Ray pickRay()
    {
        Vector3 rayOrigin = handle.TransformPoint(currentLocalPick);
        Vector3 rayDirection = handle.TransformDirection(currentLocalPick);

        return new Ray(rayOrigin, rayDirection);
    }

    private void ZoomLevel()
    {
        // Applies only when the sphere is a direct child of the camera. Zoom 0 puts it just inside
        // the far plane and 1 against the near plane. Example: near 0.3, far 100, radius 0.5, all
        // scales 1: zoom 0 gives z 99.5 and zoom 1 gives 0.8.
        if (handle.parent == _camera.transform)
        {
            float handleradius = handle.lossyScale.x * _Sphere.radius;

            float fullscreen = _camera.transform.lossyScale.z * _camera.nearClipPlane + handleradius;
            float aboutToClipOut = _camera.transform.lossyScale.z * _camera.farClipPlane - handleradius;

            handle.localPosition = Vector3.forward * Mathf.Lerp(aboutToClipOut, fullscreen, _Zoom);

        }
    }

    void Update()
    {
        if (SphereHit(out Vector3 surfacepoint))
        {
            //zoom support;
            float tmp;
            if ((tmp = Input.GetAxis("Mouse ScrollWheel")) != 0)
            {
                // Zoom changes only while the cursor is over the sphere.
                _Zoom = Mathf.Clamp01(_Zoom + tmp);
                ZoomLevel();
            }

            Vector3 localsurfacepoint = localPositionOf(handle, surfacepoint);

            if (Input.GetMouseButtonDown(0))
            {
                grab = true;
                currentLocalPick = localsurfacepoint;

                lastClick = CoordsOfSphere(localsurfacepoint);
            }
            else if (Input.GetMouseButton(0) && grab)
            {
                // World offsets from the center of the grabbed point and the point under the
                // cursor; rotating one onto the other keeps the grab under the cursor.
                Vector3 currentPoint = handle.TransformPoint(currentLocalPick) - handle.position;
                Vector3 destination = handle.TransformPoint(localsurfacepoint) - handle.position;

                if (TurnTableMode)
                {
                    // Yaw comes from the horizontal parts, then pitch from the destination
                    // projected onto the vertical plane through the grabbed point.
                    Vector3 currentPointPlanar = new Vector3(currentPoint.x, 0, currentPoint.z);
                    Vector3 destinationPlanar = new Vector3(destination.x, 0, destination.z);
                    Quaternion planar = Quaternion.FromToRotation(currentPointPlanar, destinationPlanar);

                    Vector3 sideOf = Vector3.Cross(Vector3.up, currentPoint);
                    Vector3 d2 = Vector3.ProjectOnPlane(destination, sideOf);

                    Quaternion longtitude = Quaternion.FromToRotation(currentPoint, d2);

                    handle.rotation = planar * longtitude * handle.rotation;
                }
                else
                {
                    Quaternion fullThrust = Quaternion.FromToRotation(currentPoint, destination);
                    handle.rotation = fullThrust * handle.rotation;
                }

                rotaionAxis = Vector3.Cross(currentPoint, destination);
                // Degrees per second, minus the diameter, clamped to 0..360*Damping. Example: 3
                // degrees in 0.02 s with radius 0.5 gives 149.
                float theta = Vector3.Angle(currentPoint, destination) / Time.deltaTime;
                speed = Mathf.Clamp(theta - (_Sphere.radius * 2), 0, 360 * Damping);
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    grab = false;
                }
            }

            var _temporaryCoords = CoordsOfSphere(localsurfacepoint);

            if (_text)
            {
                _text.text = _temporaryCoords.ToString();
            }
            else
            {
                Debug.Log("Longtitude, Latitude " + _temporaryCoords);
            }
        }
        else
        {
            if (releaseOnExit)
            {
                grab = false;
            }
        }

        // A release made off the sphere is not seen above, so with releaseOnExit off the grab ends
        // here.
        if (grab && !releaseOnExit && !Input.GetMouseButton(0))
        {
            grab = false;
        }

        // Coasting turns speed*deltaTime degrees per frame and eases speed toward zero until it
        // falls below 0.0001.
        if (!grab && speed > 0.0001f)
        {
            Transform t = _Sphere.transform;

            t.rotation = Quaternion.AngleAxis(speed*Time.deltaTime, rotaionAxis) * t.rotation;

            speed = Mathf.Lerp(speed, 0, Time.deltaTime * Damping);

        }

        if (grab)
        {
            _goto = false;
        }
        if (_goto)
        {
            // Turns the target toward -forward, facing the camera, closing deltaTime*15 of the
            // remaining turn each frame until a grab.
            Vector3 p1 = handle.TransformPoint(gotoPosition) - handle.position;
            Vector3 p2 = -_camera.transform.forward;
            Quaternion rot = Quaternion.FromToRotation(p1, p2);

            handle.rotation = Quaternion.Lerp(handle.rotation, rot * handle.rotation, Time.deltaTime * 15);
        }

        if (TurnTableMode)
        {
            Vector3 up = handle.up;

            // Keeps the sphere's up in the world YZ plane; a Lerp factor of 1 applies LookRotation
            // outright.
            Vector3 d = new Vector3(0, up.y, up.z).normalized;
            Vector3 u = handle.forward;
            Vector3.OrthoNormalize(ref d, ref u);
            handle.rotation = Quaternion.Lerp(handle.rotation, Quaternion.LookRotation(u, d), 1);

            Debug.DrawRay(handle.position, u*3, Color.cyan);
            Debug.DrawRay(handle.position, d*3, Color.magenta);

            rotaionAxis = Vector3.Lerp(rotaionAxis, handle.up * Mathf.Sign(Vector3.Dot(handle.up, rotaionAxis)), Time.deltaTime);

        }

        Ray r = pickRay();


        Debug.DrawRay(r.origin, r.direction, Color.green);
        Debug.DrawRay(handle.position, handle.up * 4, Color.blue);

        Debug.DrawRay(WorldPositionFromCoords(lastClick), Vector3.up, Color.white);

        if (Input.GetKeyDown(KeyCode.K))
        {
            GoTo(lastClick);
        }
    }
}
