/*
 * Measures a walking and hand-contact test for an actor, then shows the results on screen, copies
 * them to the clipboard or saves them to a file. Each frame, AfterFrame samples the actor's center
 * of gravity and reads foot contact from the foot sensors. It also reads foot contact from the
 * first filter supporting IStepEstimator, and moves two hand points whose distances to nearby
 * contact targets are recorded while the hand is nearly still. SetStartPosition and SetEndPosition
 * bracket a test: the first resets and starts step counting, the second freezes the end position
 * and stops counting. Update draws gizmos, OnGUI lays out the figures, and Results formats the
 * same figures as text.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;
using System.IO;
using System.Text;

namespace Jalvorix.Smartsuit.Studio.Filters {
    [System.Serializable]
    public class PerformanceTestFilter : Filter, IStepEstimator, IFilterFeatures {
        /// <summary>
        /// Compared against Totaltranslation, whose Y is always 0, so any Y set here adds to the
        /// error magnitude.
        /// </summary>
        [FilterParam(Title = "Target Translation")]
        public Vector3 TargetPosition;

        /// <summary>
        /// Horizontal displacement between the start and end centers of gravity, with Y dropped.
        /// For example, a start of (0,1,0) and an end of (3,1,4) give (3,0,4), and WalkingDistance
        /// then reads 5 m.
        /// </summary>
        public Vector3 Totaltranslation {
            get {
                return new Vector3(position1.x - position0.x, 0, position1.z - position0.z);
            }
        }

        public float WalkingDistance {
            get { return Totaltranslation.magnitude; }
        }

        /// <summary>
        /// Measured translation minus the target; OnGUI and Results show its magnitude and its X
        /// and Z parts.
        /// </summary>
        public Vector3 PositionError {
            get {
                return Totaltranslation - TargetPosition;
            }
        } 
        /// <summary>
        /// Looks up the hips bone of the filtered actor on first access and caches it.
        /// </summary>
        public Transform Hip {
            get {
                if (_hip == null) {
                    _hip = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
                }
                return _hip;
            }
        }

        /// <summary>
        /// Center of gravity copied here by SetStartPosition; position1 is filled the same way by
        /// SetEndPosition.
        /// </summary>
        public Vector3 position0;
        public Vector3 position1;
        /// <summary>
        /// Latest center of gravity, refreshed by every AfterFrame call.
        /// </summary>
        public Vector3 currentPosition;
        Transform _hip;

        /// <summary>
        /// Built in Start from the actor's PerformancePointsHelper, or set to an empty array when
        /// the helper is absent, so loops over it then do nothing.
        /// </summary>
        TargetPoint[] targets;

        /// <summary>
        /// Two hand points indexed by the left and right constants; each keeps its own table of
        /// per-target distances.
        /// </summary>
        MovingPoint[] points;

        /// <summary>
        /// Static, so the folder is shared by every instance; it is also persisted in PlayerPrefs.
        /// </summary>
        private static string saveDestination;

        /// <summary>
        /// True between SetStartPosition and SetEndPosition. The currentLeftDown and
        /// currentRightDown flags hold the previous foot state, so only a change to down counts as
        /// a step.
        /// </summary>
        bool countSteps = true;
        bool currentLeftDown = true;
        bool currentRightDown = true;
        int leftDown = 0;
        int rightDown = 0;

        /// <summary>
        /// Foot contact as read from this filter's own foot sensors, exposed through
        /// IStepEstimator.
        /// </summary>
        public bool FootLeftDown { get; private set; } = true;
        public bool FootRightDown { get; private set; } = true;

        const int left = 0;
        const int right = 1;

        /// <summary>
        /// Fingertip-to-fingertip and palm-to-palm distances between the hands, updated in
        /// AfterFrame.
        /// </summary>
        float fingertipDistance;
        float palmDistance;

        string stepperEstimator = "None";

        /// <summary>
        /// Starts a test: takes the current center of gravity as the origin, clears both step
        /// counters and resumes counting.
        /// </summary>
        public void SetStartPosition() {
            position0 = currentPosition;
            leftDown = 0;
            rightDown = 0;
            countSteps = true;
        }

        /// <summary>
        /// Ends a test: records the end position and stops counting, which freezes the step
        /// counters for the report.
        /// </summary>
        public void SetEndPosition() {
            position1 = currentPosition;
            countSteps = false;
        }


        public override bool ResetCurves() {
            return base.ResetCurves();
        }

        /// <summary>
        /// Draws the results panel with the buttons that drive the test, then labels each hand's
        /// nearest target on screen.
        /// </summary>
        protected override void OnGUI() {
            GUILayout.BeginArea(new Rect(270, 100, 400, Screen.height - 100));
            GUILayout.Label("Performance Test:");

            GUILayout.BeginHorizontal();
            GUILayout.Label("Path:" + saveDestination);
            if (GUILayout.Button("Change", GUILayout.Width(60))) {
                ChangeSaveDestination();
            }

            if (GUILayout.Button("Go to", GUILayout.Width(60))) {
                CrossPlatform.OpenInExplorer(saveDestination);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Copy")) {
                CopyToClipBoard();
            }

            if (GUILayout.Button("Save")) {
                SaveToDestination();
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Start Position")) {
                SetStartPosition();
            }
            if (GUILayout.Button("End Position")) {
                SetEndPosition();
            }
            GUILayout.EndHorizontal();

            GUILayout.Label("Distance : " + WalkingDistance.ToString("0.00m"));
            GUILayout.Label("Error : " + PositionError.magnitude.ToString("0.00m") + " : (" + PositionError.x.ToString("X:0.00m") +"," + PositionError.z.ToString("Z:0.00m")+")");
            GUILayout.Label(string.Format("Step estimator : {0} Left down : {1}, Right down : {2}", stepperEstimator, leftDown, rightDown));

            GUILayout.Label("Hand fingertip distance: " + fingertipDistance.ToString("0.00"));
            GUILayout.Label("Hand palm distance: " + palmDistance.ToString("0.00"));
            GUILayout.Label("Hand average distance: " + ((palmDistance + fingertipDistance)/2f).ToString("0.00"));
            GUILayout.Space(8);

            // Per-target lines show only distances that are non-zero, so targets never recorded
            // stay hidden.
            if (targets != null) {
                for (int i = 0; i < 2; i++) {
                    GUILayout.Label((i == left? "Left" : "Right") + points[i].Speed.ToString(" 0.00 m/s"));
                    for (int t = 0; t < targets.Length; t++) {
                        if (points[i].targets[t] != 0) {
                            GUILayout.Label(targets[t].name + " : " + (points[i].targets[t] * 100).ToString("0.0cm"));
                        }
                    }
                }
            }

            GUILayout.EndArea();

            // For each hand within 0.2 m of a target surface, places a label at that target's
            // screen position.
            for (int i = 0; i < 2; i++) {
                int targetindex;
                float distance;

                if (TryDistanceTest(ref points[i], out targetindex, out distance)) {
                    Vector3 pointInWorldSpace = targets[targetindex].Position;
                    Vector2 pointInScreenSpace = Camera.main.WorldToScreenPoint(pointInWorldSpace);
                    // WorldToScreenPoint measures Y from the bottom of the screen while IMGUI
                    // measures from the top, so Y is flipped.
                    pointInScreenSpace.y = Screen.height - pointInScreenSpace.y;
                    GUI.Label(new Rect(pointInScreenSpace.x - 10, pointInScreenSpace.y - 10, 100, 100), (points[i].targets[targetindex]*100).ToString("0.0cm") + "\n" + targets[targetindex].name);
                }
            }
        }

        /// <summary>
        /// Draws the nearest target and hand point when in range, lines joining the fingertips and
        /// the palms, and foot markers colored by the step estimator.
        /// </summary>
        protected override void Update() {
            
            for (int i = 0; i < 2; i++) {
                int targetindex;
                float distance;

                Color color = i == left ? Color.green : Color.blue;

                if (TryDistanceTest(ref points[i], out targetindex, out distance)) {
                    GizmoDrawer.DrawGizmo("PerformanceTest" + i, targets[targetindex].Position, Quaternion.identity, Vector3.one * targets[targetindex].Diameter, color, GizmoDrawer.Shape.Sphere, false);
                    GizmoDrawer.DrawGizmo("PerformancePoint" + i, points[i].Position, Quaternion.identity, Vector3.one * 0.02f, color, GizmoDrawer.Shape.Sphere, false);
                }

            }

            GizmoDrawer.DrawGizmo("PerformanceTestLeftRightLineFingertip", LineTransform(points[left].Position, points[right].Position), Color.yellow, GizmoDrawer.Shape.Cube);
            GizmoDrawer.DrawGizmo("PerformanceTestLeftRightLinePalm", LineTransform(points[left].PalmPosition, points[right].PalmPosition), Color.yellow, GizmoDrawer.Shape.Cube);
            GizmoDrawer.DrawGizmo("PerformanceTestLeftHandFingertip", points[left].Position, Quaternion.identity, Vector3.one * 0.02f, Color.cyan, GizmoDrawer.Shape.Cube, false);
            GizmoDrawer.DrawGizmo("PerformanceTestRightHandFingertip", points[right].Position, Quaternion.identity, Vector3.one * 0.02f, Color.cyan, GizmoDrawer.Shape.Cube, false);
            GizmoDrawer.DrawGizmo("PerformanceTestLeftHandPalm", points[left].PalmPosition, Quaternion.identity, Vector3.one * 0.02f, Color.cyan, GizmoDrawer.Shape.Cube, false);
            GizmoDrawer.DrawGizmo("PerformanceTestRightHandPalm", points[right].PalmPosition, Quaternion.identity, Vector3.one * 0.02f, Color.cyan, GizmoDrawer.Shape.Cube, false);


            // Red marks a foot reported down by the first IStepEstimator filter, white one
            // reported up.
            var steppers = GetFiltersWithSupport<IStepEstimator>();
            if (steppers[0] != null) {
                GizmoDrawer.DrawGizmo("PerformanceTestLeftFootLock", FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot).position, Quaternion.identity, Vector3.one * 0.1f, steppers[0].FootLeftDown ? Color.red : Color.white, GizmoDrawer.Shape.Cube, false);
                GizmoDrawer.DrawGizmo("PerformanceTestRightFootLock", FilteredActor.Actor.Bone(HumanBodyBones.RightFoot).position, Quaternion.identity, Vector3.one * 0.1f, steppers[0].FootRightDown ? Color.red : Color.white, GizmoDrawer.Shape.Cube, false);
            }

        }

        /// <summary>
        /// Builds a thin cube spanning start to end. It is centered at the midpoint, its Z axis
        /// runs along the segment and is scaled to its length, and it is 1 cm thick.
        /// </summary>
        GizmoDrawer.GizmoTransform LineTransform(Vector3 start, Vector3 end) {
            var length = Vector3.Distance(start, end);
            return new GizmoDrawer.GizmoTransform() {
                position = (start + end) / 2,
                rotation = Quaternion.LookRotation(end - start),
                scale = new Vector3(0.01f, 0.01f, length)
            };
        }

        
        /// <summary>
        /// Loads the save folder, builds targets from the actor's contact points, and attaches both
        /// hand points to the hand bones.
        /// </summary>
        protected override void Start() {
            base.Start();
            if (string.IsNullOrEmpty(saveDestination)) {
                saveDestination = PlayerPrefs.GetString("Filters.PerformanceTestFilter.saveDestination", "");
            }

            // The null-conditional leaves contactpoints null when the actor has no
            // PerformancePointsHelper.
            var contactpoints = FilteredActor.Actor.GetComponentInChildrenPerformance<PerformancePointsHelper>()?.CopyContactPoints();

            if (contactpoints != null) {
                targets = new TargetPoint[contactpoints.Length];
                for (int i = 0; i < contactpoints.Length; i++) {
                    targets[i] = new TargetPoint() { contactpoint = contactpoints[i] };
                }
            }

            points = new MovingPoint[2];

            // Offsets are in the hand bone's local space: the fingertip point lies 0.2 m along
            // negative Y, and the palm point 0.05 m down and 0.03 m forward.
            Vector3 offset = new Vector3(0, -0.2f, 0);
            Vector3 paloffset = new Vector3(0, -0.05f, 0.03f);

            points[left].bone = FilteredActor.Actor.Bone(HumanBodyBones.LeftHand);
            points[right].bone = FilteredActor.Actor.Bone(HumanBodyBones.RightHand);
            points[left].offset = offset;
            points[left].palmOffset = paloffset;
            points[right].offset = offset;
            points[right].palmOffset = paloffset;


            // Init has to come last, because it sizes each point's distance table to the target
            // count and samples its starting position.
            if (targets == null) targets = new TargetPoint[0];
            points[left].Init(targets.Length);
            points[right].Init(targets.Length);
        }

        /// <summary>
        /// Returns the first sensor in the frame whose address maps to the left foot bone, or the
        /// default MCU if none does.
        /// </summary>
        private MCU GetLeftFootSensor(Frame frame) {
            foreach (MCU sensor in frame.sensors) {
                if (Jalvorix.Smartsuit.Smartsuit.boneIndexforAddr(sensor.addr) == (int)HumanBodyBones.LeftFoot) {
                    return sensor;
                }
            }
            return default;
        }
        /// <summary>
        /// Same search, for the right foot bone.
        /// </summary>
        private MCU GetRightFootSensor(Frame frame) {
            foreach (MCU sensor in frame.sensors) {
                if (Jalvorix.Smartsuit.Smartsuit.boneIndexforAddr(sensor.addr) == (int)HumanBodyBones.RightFoot) {
                    return sensor;
                }
            }
            return default;
        }

        /// <summary>
        /// Per frame: updates foot states, center of gravity, hand motion and recorded target
        /// distances, then counts steps from the estimator's foot states.
        /// </summary>
        protected override void AfterFrame(float time, int currentFrame, Frame frame) {
            // Each foot counts as down when its sensor's behavior equals a fixed code; the two
            // feet use different codes.
            FootLeftDown = GetLeftFootSensor(frame).behavior == 8;
            FootRightDown = GetRightFootSensor(frame).behavior == 7;

            currentPosition = FilteredActor.Actor.CenterOfGravity();

            // Points is only built in Start, so earlier frames stop here after the position
            // update.
            if (points == null) {
                return;
            }

            for (int i = 0; i < points.Length; i++) {
                // Update runs before the speed check so the check uses this frame's smoothed
                // velocity.
                points[i].Update();

                int targetindex;
                float distance;

                // Distances are recorded only while the hand moves slower than 0.06 m/s and is
                // within 0.2 m of a target surface.
                if (points[i].Speed < 0.06f && TryDistanceTest(ref points[i], out targetindex, out distance)) {
                    points[i].Lerp(targetindex, distance);
                }

            }

            fingertipDistance = Vector3.Distance(points[left].Position, points[right].Position);
            palmDistance = Vector3.Distance(points[left].PalmPosition, points[right].PalmPosition);

            var steppers = GetFiltersWithSupport<IStepEstimator>();
            if (steppers[0] != null) {
                stepperEstimator = steppers[0].Title;

                // Counts rising edges only: a foot that was up last frame and is down now adds one
                // step. The previous state is updated even while not counting, so resuming does
                // not count a foot that was already down.
                if (countSteps) {
                    if (!currentLeftDown && steppers[0].FootLeftDown) {
                        leftDown++;
                    }
                    if (!currentRightDown && steppers[0].FootRightDown) {
                        rightDown++;
                    }
                }
                currentLeftDown = steppers[0].FootLeftDown;
                currentRightDown = steppers[0].FootRightDown;
            }
        }

        /// <summary>
        /// Finds the target whose surface is closest to the point; because the search starts at 100
        /// m, an empty list returns false with index 0. It succeeds below 0.2 m: a point 0.25 m
        /// from the center of a target with radius 0.1 gives 0.15 and succeeds.
        /// </summary>
        private bool TryDistanceTest(ref MovingPoint point, out int targetindex, out float distance) {
            distance = 100f;
            targetindex = 0;

            for (int i = 0; i < targets.Length; i++) {
                float d = point.DistanceTo(targets[i]); 

                if (d < distance) {
                    distance = d;
                    targetindex = i;
                }
            }

            return distance < 0.2f;
        }

        /// <summary>
        /// Formats the panel's figures as semicolon-terminated lines headed by the actor and
        /// profile name; per-target entries appear only when non-zero.
        /// </summary>
        string Results() {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(actorName + ":" + FilteredActor.Actor.dimensions.ProfileName + ";\n");
            stringBuilder.Append("Distance=" + WalkingDistance.ToString("0.00m") + ";\n");
            stringBuilder.Append("Error=" + PositionError.magnitude.ToString("0.00m") + ",(" + PositionError.x.ToString("X:0.00m") + "," + PositionError.z.ToString("Z:0.00m") + ");\n");
            stringBuilder.Append(string.Format("Step Estimator={0} Left down={1}, Right down={2}\n", stepperEstimator, leftDown, rightDown));

            stringBuilder.Append("Hand fingertip distance=" + fingertipDistance.ToString("0.00m") + ";\n");
            stringBuilder.Append("Hand palm distance=" + palmDistance.ToString("0.00m") + ";\n");
            stringBuilder.Append("Hand average distance=" + ((palmDistance + fingertipDistance) / 2f).ToString("0.00m") + ";\n");

            if (targets != null) {
                for (int i = 0; i < 2; i++) {
                    string targetheader = (i == left ? "Left" : "Right") + "Hand to ";

                    for (int t = 0; t < targets.Length; t++) {
                        if (points[i].targets[t] != 0) {
                            stringBuilder.Append( targetheader + targets[t].name + "=" + (points[i].targets[t] * 100).ToString("0.00cm") + ";\n");
                        }
                    }
                }
            }

            return stringBuilder.ToString();
        }


        /// <summary>
        /// Copies through a temporary TextEditor, which places its selected text on the system
        /// clipboard.
        /// </summary>
        public void CopyToClipBoard() {
            TextEditor te = new TextEditor();
            te.text = Results();
            te.SelectAll();
            te.Copy();
        }

        /// <summary>
        /// Writes the report as a .benchmark file in the save folder, named by MakeUniqueFileName
        /// from the performance_report base.
        /// </summary>
        public void SaveToDestination() {
            var fileName = CrossPlatform.MakeUniqueFileName("performance_report", ".benchmark", saveDestination);
            File.WriteAllText(CrossPlatform.Path(saveDestination, fileName), Results());
        }

        /// <summary>
        /// Opens a folder picker; on cancel the previous folder is kept, and the result is written
        /// to PlayerPrefs either way.
        /// </summary>
        public void ChangeSaveDestination() {
            NativeFileBrowser.I.SelectFolder((success, folder) => {
                saveDestination = success ? folder : saveDestination;
                PlayerPrefs.SetString("Filters.PerformanceTestFilter.saveDestination", saveDestination);
            }, saveDestination);
        }

        /// <summary>
        /// Tracks a point fixed to a hand bone, its smoothed velocity and the distance recorded for
        /// each target. As a struct, it is changed in place through the array element or by ref.
        /// </summary>
        private struct MovingPoint {
            public Transform bone;
            public Vector3 offset;
            public Vector3 palmOffset;

            /// <summary>
            /// Falls back to the origin when no bone is assigned.
            /// </summary>
            public Vector3 Position => bone?.TransformPoint(offset) ?? Vector3.zero;
            public Vector3 PalmPosition => bone?.TransformPoint(palmOffset) ?? Vector3.zero;
            public Vector3 Velocity;
            private Vector3 previousPosition;
            public float Speed => Velocity.magnitude;

            public float sampletime;

            public float[] targets;

            /// <summary>
            /// Seeds previousPosition so the first Update does not see a jump from the origin.
            /// </summary>
            public void Init(int targetCount) {
                previousPosition = Position;
                Velocity = Vector3.zero;
                targets = new float[targetCount];
            }

            /// <summary>
            /// Assumes a fixed 0.01 s frame, so a 1 mm move reads as 0.1 m/s before smoothing.
            /// Velocity moves 9% toward that raw value per call, and any speed above 0.2 m/s
            /// restarts the sampling window used by Lerp.
            /// </summary>
            public void Update() {
                var framedeltatime = 0.01f;
                var position = Position;
                var speed = (position - previousPosition) / framedeltatime;

                Velocity = Vector3.Lerp(Velocity, speed, 0.09f);
                previousPosition = position;

                if (Speed > 0.2f) sampletime = 0;
            }

            public float DistanceTo(TargetPoint tpoint) {
                return tpoint.DistanceTo(this);
            }

            /// <summary>
            /// Blends the stored distance toward value with a weight that falls as sampletime grows
            /// by 0.01 per call. The weight is 0.995 at 0.01 and 0.5 at 1.0; after 200 calls it
            /// stops updating until fast motion resets sampletime.
            /// </summary>
            public void Lerp(int index, float value) {
                sampletime += 0.01f;
                float lerptime = 2;
                if (sampletime < lerptime) {
                    targets[index] = Mathf.Lerp(targets[index], value, (lerptime - sampletime) / lerptime);
                }
            }
        }
        /// <summary>
        /// Wraps a body-model contact point, exposing its label, world position and radius.
        /// </summary>
        private struct TargetPoint {

            public SensorBodyModel.ContactPoint contactpoint;

            public string name => contactpoint.Label;

            public Vector3 Position => contactpoint.WorldPoint();
            public float Radius => contactpoint.radius;

            public float Diameter => Radius * 2f;
            
            /// <summary>
            /// Distance from the point to the target's sphere surface, negative when the point is
            /// inside.
            /// </summary>
            public float DistanceTo(MovingPoint mpoint) {
                return Vector3.Distance(Position, mpoint.Position) - Radius;
            }
        }

    }
}
