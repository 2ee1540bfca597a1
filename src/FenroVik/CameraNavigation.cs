/*
 * Drives a Unity camera each frame from mouse, keyboard and joystick input, and eases it toward
 * focus poses or trails visible actors. Focus calls and NavigateToPosition only set
 * targetPosition, targetRotation and the focusing flag. LateUpdate then lerps the transform toward
 * them and clears focusing once it is within 0.1 units and 2 degrees. When not focusing,
 * LateUpdate applies orbit, look, pan, scroll and fly moves, and such a change can turn autoFollow
 * off. MiddlePoint fills currentTargets and currentTargetCount, which LateUpdate reads to re-solve
 * the framing of several actors through FrameTargets. Pointer enter and exit events on
 * inputTarget, wired in Start, decide which mouse input is taken.
 */
using System.Collections.Generic;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;


namespace FenroVik
{
    public class CameraNavigation : MonoBehaviour
    {
        /// <summary>
        /// Set to the last instance whose Awake ran, giving other code a static handle to the
        /// camera.
        /// </summary>
        public static CameraNavigation I;
        /// <summary>
        /// Pressing this key calls the parameterless Focus from LateUpdate, but not while
        /// KeyState.KeyEdit is set.
        /// </summary>
        public KeyCode focusKC = KeyCode.K;
        public Camera navCamera;

        /// <summary>
        /// While true, LateUpdate eases the transform toward targetPosition and targetRotation and
        /// skips all manual navigation input.
        /// </summary>
        private bool focusing;
        private bool jump;
        /// <summary>
        /// Mouse position from the previous frame of a right- or middle-button drag; each frame's
        /// drag delta is measured against it.
        /// </summary>
        private Vector3 moveOffset = Vector3.zero;
        /// <summary>
        /// SmoothDamp velocity state for auto-follow, zeroed whenever the camera is snapped
        /// straight onto its follow target.
        /// </summary>
        private Vector3 speed = Vector3.zero;
        private Vector3 targetPosition;
        private Quaternion targetRotation;
        private Transform cachedTransform;

        public float panSpeed = 1f;
        public bool autoFollow;
        /// <summary>
        /// Serves both as the SmoothDamp smoothing time and as the lead factor applied to
        /// targetVelocity in auto-follow.
        /// </summary>
        public float followSpeed;
        /// <summary>
        /// Multiplies the stand-off distance when the rotating branch of the parameterless Focus
        /// backs the camera away from the middle.
        /// </summary>
        public float followManyModifier = 1f;
        private Vector3 initialPosition;
        private Quaternion initialRotation;
        public float distanceOffset;
        [HideInInspector]
        public Vector3 previousMiddle;
        [HideInInspector]
        public Vector3 absolutePos = Vector3.zero;
        /// <summary>
        /// Chooses whether Focus turns the camera to look at the target, or keeps the rotation and
        /// moves the camera to frame the target or targets.
        /// </summary>
        public bool FocusWithRotation = true;
        /// <summary>
        /// When true, the next LateUpdate re-anchors absolutePos to the current camera position
        /// instead of adding a move; it is set by ToggleFollow and after any manual change.
        /// </summary>
        private bool firstMiddle;
        private Vector3 previousTargetPos;
        /// <summary>
        /// Smoothed middle-point velocity with its vertical part damped, added ahead of the follow
        /// anchor as a lead.
        /// </summary>
        private Vector3 targetVelocity;
        private float targetspeed;
        [SerializeField]
        private DataSourceSelectable _selectables;

        /// <summary>
        /// Global visibility settings that IsActorVisible compares with AlwaysShow, this one for
        /// live actors and _playbackVisibility for playback actors.
        /// </summary>
        [SerializeField]
        private IntVariable _liveVisibility;
        [SerializeField]
        private IntVariable _playbackVisibility;
        private GameObject selectedObject;
        /// <summary>
        /// Actor followed on its own; while it is set, MiddlePoint returns only its centre of
        /// gravity.
        /// </summary>
        public SmartsuitStudioActor focusedActor;

        /// <summary>
        /// UI rect whose pointer enter and exit switch _drag and the enabled flag of
        /// raytraceselector.
        /// </summary>
        public RectTransform inputTarget;
        public MonoBehaviour raytraceselector;
        /// <summary>
        /// Set by a right or middle mouse press accepted over inputTarget and cleared when that
        /// button is released, so a drag continues even after the pointer leaves the rect.
        /// </summary>
        private bool handlingInput;

        /// <summary>
        /// Screen positions of the orbit centre and of its floor projection, refreshed during a
        /// Shift-orbit to keep the centre inside a screen margin.
        /// </summary>
        public Vector3 screenPositionfortarget;
        public Vector3 screenPositionfortargetfloor;

        /// <summary>
        /// True while the pointer is over inputTarget; read through HandleInput.
        /// </summary>
        bool _drag;
        /// <summary>
        /// World distance by which FrameTargets pushes each extreme point outward before fitting
        /// the view.
        /// </summary>
        public float FrameMargin = 2;

        /// <summary>
        /// Looks up the Transform on first access and reuses it afterwards.
        /// </summary>
        public Transform _Transform
        {
            get
            {
                if (!cachedTransform)
                {
                    cachedTransform = transform;
                }

                return cachedTransform;
            }
        }

        /// <summary>
        /// Each read returns a new snapshot of the current pose and the focusing flag.
        /// </summary>
        public NavigationState State
        {
            get
            {
                return new NavigationState()
                {
                    position = _Transform.position,
                    rotation = _Transform.rotation,
                    focusing = focusing,
                };
            }
        }

        private void Awake()
        {
            I = this;
        }

        /// <summary>
        /// The rotation faces along the line from the current position to worldPosition, so the
        /// camera ends at the point looking the way it travelled.
        /// </summary>
        public void NavigateToPosition(Vector3 worldPosition)
        {
            targetPosition = worldPosition;
            var targetDirection = (worldPosition - _Transform.position).normalized;
            targetRotation = Quaternion.LookRotation(targetDirection);
            focusing = true;
            // A NaN target is replaced by the current pose here.
            ValidateTargetPosition();
        }

        public void NavigateToPosition(Vector3 worldPosition, Quaternion rotation)
        {
            targetPosition = worldPosition;
            targetRotation = rotation;
            focusing = true;
            ValidateTargetPosition();
        }

        // Use this for initialization
        void Start()
        {
            // When no camera is assigned, falls back to a Camera looked up from this component.
            if (!navCamera)
            {
                navCamera = this.GetComponentPerformance<Camera>();
            }

            // Start pose, later restored by ResetToInitial and used as the base for
            // ChangeCameraAngle.
            initialPosition = _Transform.position;
            initialRotation = _Transform.rotation;
            if (inputTarget)
            {
                // Adds an EventTrigger at runtime: entering the rect turns on drag handling and
                // the ray-trace selector, and leaving turns both off.
                var trigger = inputTarget.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                var entry = new UnityEngine.EventSystems.EventTrigger.Entry();
                entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
                entry.callback.AddListener(
                    (UnityEngine.EventSystems.BaseEventData data) =>
                    {
                        setDrag(true);
                    });
                entry.callback.AddListener(
                    (UnityEngine.EventSystems.BaseEventData data) =>
                    {
                        raytraceselector.enabled = true;
                    });
                trigger.triggers.Add(entry);

                entry = new UnityEngine.EventSystems.EventTrigger.Entry();
                entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerExit;
                entry.callback.AddListener(
                    (UnityEngine.EventSystems.BaseEventData data) =>
                    {
                        setDrag(false);
                    });
                entry.callback.AddListener(
                    (UnityEngine.EventSystems.BaseEventData data) =>
                    {
                        raytraceselector.enabled = false;
                    });
                trigger.triggers.Add(entry);
            }
            else
            {
                Debug.LogError("inputTarget missing for " + name);
            }
        }

        public void ResetToInitial()
        {
            _Transform.position = initialPosition;
            _Transform.rotation = initialRotation;
        }

        //Only for calibration so no need to animate it
        public void ChangeCameraAngle(string text)
        {
            // Every angle starts from the initial pose. Front keeps it, Top puts the camera 10
            // units above the origin looking straight down, and Left, Right and Back orbit the
            // initial pose around the world up axis through the origin by -90, 90 and 180 degrees.
            // Any other string leaves the initial pose.
            _Transform.position = initialPosition;
            _Transform.rotation = initialRotation;

            switch (text)
            {
                case "Front":
                    break;
                case "Top":
                    _Transform.position = new Vector3(0, 10, 0);
                    _Transform.rotation = Quaternion.Euler(90, 0, 0);
                    break;
                case "Left":
                    _Transform.RotateAround(Vector3.zero, Vector3.up, -90);
                    break;
                case "Right":
                    _Transform.RotateAround(Vector3.zero, Vector3.up, 90);
                    break;
                case "Back":
                    _Transform.RotateAround(Vector3.zero, Vector3.up, 180);
                    break;
            }
        }

        /// <summary>
        /// Setting firstMiddle makes the next LateUpdate re-anchor the follow offset at the current
        /// camera position.
        /// </summary>
        public void ToggleFollow()
        {
            distanceOffset = 0;
            autoFollow = !autoFollow;
            firstMiddle = true;
        }

        public void JumpFocus()
        {
        }

        /// <summary>
        /// True when following is on with no focused actor, or with a focused actor that is
        /// inactive, so the middle of all visible actors is followed.
        /// </summary>
        public bool FollowsAll()
        {
            return autoFollow && (focusedActor == null || !focusedActor.isActiveAndEnabled);
        }

        /// <summary>
        /// With FocusWithRotation only the rotation target changes and targetPosition keeps its
        /// previous value; otherwise FrameTarget sets both. In both cases focusedActor is cleared.
        /// </summary>
        public void Focus(Vector3 target)
        {
            focusing = true;
            if( FocusWithRotation)
            {
                var targetDirection = (target - _Transform.position).normalized;
                targetRotation = Quaternion.LookRotation(targetDirection);
            }
            else
            {
                FrameTarget(target);
            }


            focusedActor = null;
        }

        /// <summary>
        /// Averages the targets, picks the extreme target against each of the four frustum side
        /// planes, and pushes each extreme out by FrameMargin. It then solves in rotated space for
        /// the camera position whose frustum edges pass through those extremes. The rotation stays
        /// as it is, and only targetPosition can change.
        /// </summary>
        private void FrameTargets(IReadOnlyList<Vector3> targets)
        {
            // new Attempt that only works when it is rotated
            var place = Vector3.zero;
            for (int i = 0; i < targets.Count; i++)
            {
                place += targets[i];
            }
            place /= targets.Count;
            
            var left = place;
            var right = place;
            var down = place;
            var up = place;

            var camPos = _Transform.position;

            var camUp = _Transform.up;
            var camRight = _Transform.right;

            // Directions from the camera to points one unit deep at the midpoints of the left (x
            // 0), right (width), top (height + y) and bottom (y) edges of the pixel rect.
            var topLeft = navCamera.ScreenToWorldPoint(new Vector3(0, navCamera.pixelRect.height * 0.5f, 1)) - camPos;
            var topRight = navCamera.ScreenToWorldPoint(new Vector3(navCamera.pixelRect.width, navCamera.pixelRect.height * 0.5f, 1)) - camPos;
            var topDown = navCamera.ScreenToWorldPoint(new Vector3(navCamera.pixelRect.width * 0.5f, navCamera.pixelRect.height+navCamera.pixelRect.y, 1)) - camPos;
            var topUp = navCamera.ScreenToWorldPoint(new Vector3(navCamera.pixelRect.width * 0.5f, navCamera.pixelRect.y, 1)) - camPos;

            Debug.DrawRay(navCamera.transform.position, topUp * 10, Color.red);
            Debug.DrawRay(navCamera.transform.position, topDown * 10, Color.green);

            var camRot = _Transform.rotation; // Remember the camera rotation by storing it in a variable.
            var invCamRot = Quaternion.Inverse(camRot); // Store the rotation backwards.

            // Framing keeps the current orientation, so the lerp in LateUpdate only moves the
            // camera.
            targetRotation = camRot;

            // Side-plane normals, each one the cross product of a frustum edge direction with the
            // camera's up or right axis.
            var normLeft = Vector3.Cross(topLeft, -camUp).normalized;
            var normRight = Vector3.Cross(topRight, camUp).normalized;
            var normUp = Vector3.Cross(topDown, -camRight).normalized;
            var normDown = Vector3.Cross(topUp, camRight).normalized;
            

            // Find the target and put them into the vectors as extremes.
            for (int i = 0; i < targets.Count; i++)
            {
                // A target replaces the current extreme when its dot product with the normal is
                // smaller, so each extreme ends as the target with the smallest projection onto
                // its normal. For example, with targets at x 1, 3 and 5 and a normal along +x,
                // left starts at the average 3 and ends at 1.
                if (0 < Vector3.Dot(normLeft, left - targets[i]))
                {
                    left = targets[i];
                }

                if (0 < Vector3.Dot(normRight, right - targets[i]))
                {
                    right = targets[i];
                }

                if (0 < Vector3.Dot(normUp, down - targets[i]))
                {
                    down = targets[i];
                }

                if (0 < Vector3.Dot(normDown, up - targets[i]))
                {
                    up = targets[i];
                }
            }

            // Each extreme moves by FrameMargin against the normal it was chosen with; up uses
            // normDown and down uses normUp, as in the loop.
            left = left - normLeft * FrameMargin;
            right = right - normRight * FrameMargin;
            up = up - normDown * FrameMargin;
            down = down - normUp * FrameMargin;

            Debug.DrawRay(left, topLeft, Color.red);
            Debug.DrawRay(right, topRight, Color.blue);

            // Each array holds the camera position, then two rays stored as point pairs: an
            // extreme point, and a point along its frustum edge direction from it (scaled by 10
            // for left and right).
            var verticalPoints = new Vector3[]
            {
                camPos,          left,            left   + topLeft * 10,
                right,           right + topRight * 10
            };
            var horizontalPoints = new Vector3[]
            {
                camPos,          down, down + topDown,
                up,              up   + topUp
            };

            // Rotate points back to camera-local space.
            CurveEstimation.RotateVectors(invCamRot, ref horizontalPoints);
            CurveEstimation.RotateVectors(invCamRot, ref verticalPoints);

            // Extract the camera position offset.
            var camPosOffset = horizontalPoints[0];

            // Reduce to planes.
            CurveEstimation.ScaleVectors(new Vector3(0, 1, 1), ref horizontalPoints);
            // Horizontal points lose their x and vertical points lose their y, so each pair of
            // rays becomes a pair of lines in one camera-aligned plane.
            CurveEstimation.ScaleVectors(new Vector3(1, 0, 1), ref verticalPoints);

            Vector3 horizontalSolution;
            Vector3 verticalSolution;

            // Find intersections between pairs of points (modes).
            if (CurveEstimation.TryIntersectPlane(verticalPoints[1], verticalPoints[2], verticalPoints[3], verticalPoints[4],
                    out horizontalSolution) &&
                CurveEstimation.TryIntersectXplane(horizontalPoints[1], horizontalPoints[2], horizontalPoints[3],
                    horizontalPoints[4],
                    out verticalSolution))
            {
                // The final camera position is:
                var localSolution = new Vector3(horizontalSolution.x,
                    verticalSolution.y,
                    Mathf.Min(horizontalSolution.z, verticalSolution.z));
                Debug.DrawLine(localSolution, horizontalSolution, Color.green);

                // x comes from the side-to-side fit and y from the up-down fit. z takes the
                // smaller depth so both fits hold. The result steps 2 more units back along local
                // forward and is rotated back to world space. For example, local (0.5, 1, -6)
                // becomes camRot * (0.5, 1, -8).
                var result = camRot *
                          (localSolution - Vector3.forward * 2);
                
                Debug.DrawLine(place, right, Color.red);
                Debug.DrawLine(place, up, Color.cyan);
                Debug.DrawLine(place, left, Color.magenta);
                Debug.DrawLine(place, down, Color.green);
                Debug.DrawRay(up, topUp, Color.yellow);
                Debug.DrawRay(down, topDown, Color.magenta);

                // A NaN solution leaves targetPosition unchanged.
                if (!float.IsNaN(result.x))
                {
                    targetPosition = result;

                }

            }
            else
            {
                // When either intersection fails, only the first target is framed.
                Debug.LogWarning("Failed to solve position for multiple targets, tries to solve for one");

                if(targets.Count > 0)
                {
                    FrameTarget(targets[0]);
                }
                return;
            }
            
        }

        /// <summary>
        /// Keeps the rotation and places the camera behind the target along the current forward
        /// axis, at a depth clamped to 3 to 5 units. A target 10 units ahead puts the camera 5
        /// units short of it, and a target 1 unit ahead puts it 3 units back; a target behind the
        /// camera is treated as if it were ahead.
        /// </summary>
        private void FrameTarget(Vector3 target)
        {
            var forward = _Transform.forward;
            var projected = Vector3.Project(target - _Transform.position, forward);
            if (Vector3.Dot(projected, forward) < 0)
            {
                projected = -projected;
            }

            projected = projected.normalized * Mathf.Clamp(projected.magnitude, 3, 5);
            targetPosition = target - projected;

            targetRotation = _Transform.rotation;
        }

        /// <summary>
        /// targetPosition starts at the current position, so the rotating branch only turns the
        /// camera. focusedActor is set again afterwards because Focus(Vector3) clears it.
        /// </summary>
        public void Focus(SmartsuitStudioActor actor)
        {
            targetPosition = transform.position;
            autoFollow = true;
            focusedActor = actor;
            Focus(actor.CenterOfGravity());
            focusedActor = actor;
        }

        /// <summary>
        /// A valid selection turns following off, no focused actor toggles following, and a focused
        /// actor turns it on.
        /// </summary>
        public void Focus()
        {
            if (_selectables.ValidCount > 0)
            {
                autoFollow = false;
            }
            else if (focusedActor == null)
            {
                autoFollow = !autoFollow;
            }
            else
            {
                autoFollow = true;
            }

            focusing = true;

            Vector3 middle = Vector3.zero;
            List<Vector3> places = new List<Vector3>();
            float distance = 4;

            // Gathers the positions of the valid selectables, or else the centres of gravity of
            // visible live and playback actors; Union yields each actor only once.
            if (_selectables.ValidCount > 0)
            {
                _selectables.ValidSelectables.ForeachAct(d => { 
                    places.Add(d.SelectablePosition);
                });
            }
            else
            {
                ActorsManager.I.liveActors.Union(ActorsManager.I.playbackActors)
                    .Where(a => IsActorVisible( a ) )
                    .Select(a => a.CenterOfGravity())
                    .ForeachAct(p => places.Add(p));
            }

            places.ForEach(v =>
                {
                    middle += v;
                }
            );
            // With no places this is zero divided by zero, which gives NaN components.
            // ValidateTargetPosition, either here or in LateUpdate, then falls back to the current
            // pose.
            middle /= places.Count;

            // Smarter positional offset if selectable is present.
            if (_selectables.Count > 0 && _selectables[0] is IFocusable focusable)
            {
                // When the first selectable is an IFocusable, it supplies the exact pose and
                // overrides the averaged middle.
                targetPosition = focusable.SelectablePosition;
                targetRotation = Quaternion.Euler(focusable.SelectableLookRotation);
                focusedActor = null;
                return;
            }

            if (FocusWithRotation)
            {
                // With two or more places the stand-off distance is the largest pairwise spread, e.g.
                // actors 6 units apart put the camera 6 units back times followManyModifier.
                if (places.Count > 1)
                    distance = places.Max((p1)  => places.Max((p2) => Vector3.Distance(p1, p2)) );

                // The camera backs away from the middle along its current line of sight to it and
                // then faces it; with one place the default of 4 units applies.
                var targetDirection = (middle - _Transform.position).normalized;
                targetPosition = middle - targetDirection * distance * followManyModifier;
                targetRotation = Quaternion.LookRotation(targetDirection);
                ValidateTargetPosition();
            }
            else
            {
                if (places.Count > 0)
                {
                    // Without rotation, one or more places go to the frustum fit; FrameTarget only
                    // gets the NaN middle of an empty list.
                    FrameTargets(places);
                }
                else
                {
                    FrameTarget(middle);
                }

            }
            
            
            
            // The focus is on a group or a selection, so any single focused actor is released.
            focusedActor = null;
            

        }

        bool ControlKey()
        {
            return StudioInput.SpecialControl();
        }

        bool ShiftKey()
        {
            return Input.GetButton("Shift");
        }

        /// <summary>
        /// Returns whether the pointer is over inputTarget, as set by the EventTrigger entries.
        /// </summary>
        public bool HandleInput()
        {
            return _drag;
        }

        public void setDrag(bool set)
        {
            _drag = set;
        }

        /// <summary>
        /// Only the x component is tested. A NaN target restores the current pose and stops both
        /// focusing and following.
        /// </summary>
        private void ValidateTargetPosition()
        {
            if (float.IsNaN(targetPosition.x))
            {
                Debug.LogWarning("Target invalid for Camera");
                targetPosition = _Transform.position;
                targetRotation = _Transform.rotation;
                focusing = false;
                autoFollow = false;
            }
        }

        private void LateUpdate()
        {
            // When mirrored, this sign flips the horizontal direction of orbit, look and pan
            // input.
            float mirror = mirrorToggle.mirrored ? -1 : 1;

            bool changed = false;
            // Holding Shift keeps auto-follow on despite manual changes this frame; scrolling and
            // Shift-orbit also set this flag.
            bool keepAutoFollow = ShiftKey();

            if (!KeyState.KeyEdit && Input.GetKeyDown(focusKC))
            {
                Focus();
            }

            // A focused actor that stops being visible is dropped, so MiddlePoint falls back to
            // all visible actors.
            if (focusedActor != null && !focusedActor.actorVisible)
            {
                focusedActor = null;
            }

            float x = 0.0f;
            float y = 0.0f;

            if (focusing)
            {
                changed = true;
                ValidateTargetPosition();
                if ( jump )
                {
                    _Transform.position = targetPosition;
                    _Transform.rotation = targetRotation;
                    jump = false;
                }
                else
                {
                    // Eases by a factor of 10 times the unscaled delta time. At 60 fps each frame
                    // covers about one sixth of the remaining distance, whatever Time.timeScale
                    // is.
                    _Transform.position = Vector3.Lerp(_Transform.position, targetPosition, Time.unscaledDeltaTime * 10.0f);
                    _Transform.rotation = Quaternion.Lerp(_Transform.rotation, targetRotation, Time.unscaledDeltaTime * 10.0f);
                }

                // Within 0.1 units and 2 degrees, the camera snaps exactly onto the target and the
                // focus ends.
                if (Vector3.Distance(_Transform.position, targetPosition) < 0.1f &&
                    (Quaternion.Angle(_Transform.rotation, targetRotation) < 2f || Quaternion.Angle(_Transform.rotation, targetRotation) > 358f))
                {
                    _Transform.position = targetPosition;
                    _Transform.rotation = targetRotation;
                    focusing = false;
                }
            }
            else
            {
                // Scrolling moves the camera along the view direction by 2 units per axis unit,
                // only while the pointer is over inputTarget, and it does not end auto-follow.
                if (Input.GetAxis("Mouse ScrollWheel") != 0 && HandleInput())
                {
                    changed = true;
                    keepAutoFollow = true;

                    _Transform.position += _Transform.forward * Input.GetAxis("Mouse ScrollWheel") * 2.0f;
                }
                else if (Input.GetMouseButtonDown(1) && HandleInput())
                {
                    // A right-button press over inputTarget starts a drag, which later frames
                    // continue while the button is held.
                    handlingInput = true;
                    changed = true;
                    moveOffset = Input.mousePosition;
                }
                else if (Input.GetMouseButton(1) && handlingInput)
                {
                    MouseManager.I.SetOrbitIcon();
                    changed = true;

                    // Rotate around a point, target put in land to check area.
                    Vector3 delta = Input.mousePosition - moveOffset;
                    delta.x *= mirror;

                    // A Shift-drag orbits around MiddlePoint at a fixed distance and keeps the
                    // camera's angular offset from looking straight at the centre.
                    if (ShiftKey())
                    {
                        Quaternion rotDifference = Quaternion.identity;
                        float distance = 10.0f;
                        Vector3 centerPoint = MiddlePoint();

                        // rotDifference is the camera rotation relative to a pure look-at-centre
                        // rotation; it is applied again after the move, so the centre keeps its
                        // place in view.
                        rotDifference = Quaternion.Inverse(
                            Quaternion.LookRotation(centerPoint - _Transform.position)) * _Transform.rotation;
                        screenPositionfortarget = navCamera.WorldToScreenPoint(centerPoint);
                        screenPositionfortargetfloor = navCamera.WorldToScreenPoint(new Vector3(centerPoint.x, 0, centerPoint.z));

                        bool backface = Vector3.Dot(_Transform.forward, centerPoint - _Transform.position) <= 0;

                        int offsetScreen = 50;
                        // If the centre is behind the camera or within 50 pixels of the left,
                        // bottom or right edge, or its floor point is within 50 pixels of the top,
                        // the offset eases toward identity and the view drifts back onto the
                        // centre.
                        if (backface || 
                            screenPositionfortarget.x < offsetScreen || 
                            screenPositionfortarget.y < offsetScreen ||
                            screenPositionfortarget.x > Screen.width - offsetScreen || 
                            screenPositionfortargetfloor.y > Screen.height - offsetScreen )
                        {
                            rotDifference = Quaternion.Lerp(rotDifference, Quaternion.identity, Time.deltaTime);
                        }

                        // The drag moves the camera 0.1 units per pixel in the view plane, then
                        // the camera is pushed back onto the sphere around the centre with the
                        // radius it had before the move.
                        distance = Vector3.Distance(centerPoint, _Transform.position);
                        _Transform.position += -_Transform.right * delta.x * 0.1f - _Transform.up * delta.y * 0.1f;
                        Vector3 backward = _Transform.position - centerPoint;
                        Vector3 dir = backward.normalized;
                        _Transform.position = centerPoint + dir * distance;

                        Vector3 newForward = (Quaternion.LookRotation(centerPoint - _Transform.position) * rotDifference) * Vector3.forward;
                        _Transform.rotation = Quaternion.LookRotation(newForward);
                        Debug.DrawLine(_Transform.position, centerPoint);
                        keepAutoFollow = true;
                    }
                    else
                    {
                        MouseManager.I.SetEyeIcon();

                        // A plain right-drag turns the view by 0.1 degrees per pixel: horizontal
                        // movement changes yaw, vertical movement changes pitch, and roll is set
                        // to zero.
                        _Transform.localRotation = Quaternion.Euler(_Transform.localRotation.eulerAngles.x - delta.y * 0.1f,
                            _Transform.localRotation.eulerAngles.y + delta.x * 0.1f, 0);
                    }

                    moveOffset = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(1) && handlingInput)
                {
                    handlingInput = false;
                }



                x = 0.0f;
                y = 0.0f;
                // Joystick axes or the WASD keys give x and y in the range -1 to 1, and x is
                // mirrored in both cases.
                if (AdvancedStudioSettings.EnableCameraJoystickNavigation)
                {
                    x = mirror*Input.GetAxis("Horizontal");
                    y = Input.GetAxis("Vertical");
                }
                else
                {
                    if (Input.GetKey(KeyCode.A)) { x--; }
                    if (Input.GetKey(KeyCode.D)) { x++; }
                    if (Input.GetKey(KeyCode.W)) { y++; }
                    if (Input.GetKey(KeyCode.S)) { y--; }
                    x *= mirror;
                }

                // Pans right and forward at panSpeed units per second; skipped while
                // KeyState.KeyEdit is set.
                if (x != 0 || y != 0)
                {
                    if (!KeyState.KeyEdit)
                    {
                        _Transform.position += _Transform.right * panSpeed * Time.deltaTime * x;
                        _Transform.position += _Transform.forward * panSpeed * Time.deltaTime * y;
                        changed = true;
                    }
                }


                // Q and E move the camera down and up at a quarter of panSpeed.
                if (!KeyState.KeyEdit && Input.GetKey(KeyCode.Q))
                {
                    changed = true;
                    _Transform.position -= _Transform.up * panSpeed * Time.deltaTime / 4f;
                }
                if (!KeyState.KeyEdit && Input.GetKey(KeyCode.E))
                {
                    changed = true;
                    _Transform.position += _Transform.up * panSpeed * Time.deltaTime / 4f;
                }

                // A middle-button drag pans in the view plane at 0.01 units per pixel.
                if (Input.GetMouseButtonDown(2) && HandleInput())
                {
                    handlingInput = true;
                    moveOffset = Input.mousePosition;
                    changed = true;
                }
                else if (Input.GetMouseButton(2) && handlingInput)
                {
                    MouseManager.I.SetGrabIcon();
                    changed = true;
                    Vector3 delta = Input.mousePosition - moveOffset;
                    _Transform.position += -_Transform.right * delta.x * (0.01f) * mirror;
                    _Transform.position += -_Transform.up * delta.y * (0.01f);
                    moveOffset = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(2) && handlingInput)
                {
                    handlingInput = false;
                }
            }


            // A manual change ends auto-follow unless Shift is held, the change came from
            // scrolling or Shift-orbit, the pointer is off inputTarget, or ControlKey returns
            // true.
            if (changed && !keepAutoFollow && autoFollow && HandleInput() && !ControlKey())
            {
                autoFollow = false;
                focusedActor = null;
                Debug.Log("Disable autofollows");
            }

            // This call also refreshes currentTargets and currentTargetCount, which are used
            // below.
            var middle = MiddlePoint();
            if (changed)
            {
                // After a manual change the anchor restarts from the new camera position, so the
                // offset the user set toward the actors is kept.
                firstMiddle = true;
            }

            
            var move = Vector3.zero;
            if (firstMiddle)
            {
                absolutePos = _Transform.position;
                firstMiddle = false;
            }
            else
            {
                // For example, a middle that moved from (0,0,0) to (0.1,0,0) shifts the anchor by
                // 0.1 on x.
                move = middle - previousMiddle;
            }

            // While following several actors with no focus in progress, the framing is re-solved
            // each frame, replacing the offset logic.
            if (currentTargetCount > 1 && autoFollow && !focusing)
            {
                FrameTargets(currentTargets);
                absolutePos = targetPosition;
                move = Vector3.zero;
            }
            else
            {
                absolutePos += move;
            }

            var target = absolutePos;

            // Raw middle-point velocity in units per second; a move of 0.05 during a 0.01 s frame
            // gives 5.
            var targetMove = (middle - previousMiddle) / Time.deltaTime;
            float targetMoveMag = targetMove.magnitude;
            targetVelocity = Vector3.Lerp(targetVelocity, targetMove, Time.deltaTime*10f); // Linear tempered value
            // Each frame scales the vertical lead down to 1 percent, so the lead is mostly
            // horizontal.
            targetVelocity.y *= 0.01f;
            targetspeed = Mathf.Lerp(targetspeed, targetMoveMag, Time.deltaTime);

            const float maxSpeed = 5;
            if (autoFollow)
            {
                // If the middle moves faster than 5 units per second, or the anchor is more than
                // 100 units from the origin, the camera snaps to the anchor and all smoothing
                // state is cleared.
                if (targetMoveMag > maxSpeed || target.magnitude > 100)
                {
                    // Reeallly smash to target. (shouldnt happend)
                    _Transform.position = target;
                    targetVelocity = Vector3.zero; // Quiee
                    targetspeed = 0; // Quiee
                    speed = Vector3.zero; // Smoothdamp write this here, so we also have to slam it.
                    Debug.DrawLine(previousMiddle, middle, Color.cyan, 5);
                }
                else if (!float.IsNaN(target.x) && !float.IsNaN(targetVelocity.x))
                {
                    // SmoothDamp toward the anchor plus a lead of targetVelocity times
                    // followSpeed, with followSpeed also used as the smoothing time.
                    _Transform.position = Vector3.SmoothDamp(_Transform.position, target + targetVelocity * followSpeed, ref speed, followSpeed);
                }
                else // NaN occured, lets reset
                {
                    // On NaN the camera stays where it is this frame and the lead velocity is
                    // cleared.
                    target = _Transform.position;
                    targetVelocity = Vector3.zero;
                }
            }

            

            Debug.DrawRay(previousMiddle, targetVelocity.normalized * targetspeed, Color.yellow);
            previousTargetPos = target;
            // Kept for the next frame's move and velocity.
            previousMiddle = middle;
        }

        /// <summary>
        /// An actor is visible only when its own mode and the matching live or playback global
        /// setting are both AlwaysShow. An actor flagged as both live and playback passes if either
        /// side does.
        /// </summary>
        private bool IsActorVisible(SmartsuitStudioActor actor)
        {
            return (actor.isPlayback && actor.VisibilityState == VisibilityMode.AlwaysShow && _playbackVisibility.Value == (int)VisibilityMode.AlwaysShow) ||
                   (actor.isLive && actor.VisibilityState == VisibilityMode.AlwaysShow && _liveVisibility.Value == (int)VisibilityMode.AlwaysShow);
        }

        /// <summary>
        /// Returns the average centre of gravity of visible live and playback actors, or (0,1,0)
        /// when none are visible; with a focused actor it returns just that actor's centre. The
        /// points and their count are also stored for the multi-target framing in LateUpdate.
        /// </summary>
        private Vector3 MiddlePoint()
        {
            
            var targets = new List<Vector3>();
            if (focusedActor == null)
            {
                Vector3 middle = Vector3.zero;
                int actors = 0;
                foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors)
                {
                    if( IsActorVisible( actor ) )
                    {
                        actors++;
                        var place = actor.CenterOfGravity();
                        targets.Add(place);
                        middle += place;
                    }
                }

                foreach (SmartsuitStudioActor actor in ActorsManager.I.playbackActors)
                {
                    if (IsActorVisible(actor))
                    {
                        actors++;
                        var place = actor.CenterOfGravity();
                        targets.Add(place);
                        middle += place;
                    }
                }

                // A new list is created on each call in this branch, so a list handed out earlier
                // is not changed.
                currentTargets = targets;
                currentTargetCount = actors;
                
                if( actors > 0)
                    return middle / actors;
                return Vector3.up;
            }
            // A count of 1 keeps LateUpdate from running the multi-target framing while an actor
            // is focused.
            currentTargetCount = 1;
            if (currentTargets == null)
            {
                currentTargets = new List<Vector3>();
            }

            // Rebuilt every frame so the focused actor position stays current.
            currentTargets.Clear();
            currentTargets.Add(focusedActor.CenterOfGravity());
            
            return currentTargets[0];
        }

        private List<Vector3> currentTargets;
        private int currentTargetCount;
    }

    /// <summary>
    /// Plain pose snapshot returned by the State property.
    /// </summary>
    public class NavigationState
    {
        public Vector3 position;
        public Quaternion rotation;
        public bool focusing;
    }
}
