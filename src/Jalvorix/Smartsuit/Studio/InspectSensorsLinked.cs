/*
 * Shows each suit sensor as a box in a row, seen by a private orthographic camera. Each box is
 * rotated by its sensor's orientation, and the code rates how far that orientation strays from a
 * reference rotation. Each Update builds the reference from the mean forward and up of all
 * sensors, or from one chosen sensor. It then sends each sensor's rotation, text stats and a 0–1
 * deviation flag through setTransform, and records heading results per address for the judge
 * methods. MakeBoxes rebuilds boxes and graphs when the sensor list changes, UpdateCamera frames
 * them, and OnGUI buttons set flags that the next Update reads.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using System.Collections.Generic;
using System.Linq;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Heading results are kept per sensor address and recomputed every Update. Addresses that stop
    /// arriving keep their last values.
    /// </summary>
    public class inspectSensorsLinked : SmartsuitLinked<SmartsuitStudioActor>, IJudgeSensorJustHeading, IJudgeSensorHeading
    {
        protected override bool OnlyOne => true;

        private bool accelerationFailing = false;
        private bool magnetometerFailing = false;

        /// <summary>
        /// Start overwrites this with a newly created camera, so a camera assigned in the inspector
        /// is not kept.
        /// </summary>
        public Camera myCamera;
        /// <summary>
        /// Indexed by HumanBodyBones value. Each entry is a sensor ID, matched in bonenamefromid
        /// either as it is or with an "MCU" prefix.
        /// </summary>
        public string[] SensorMap;

        public Vector3 minAccel;
        public Vector3 maxAccel;
        public bool _doGraph;
        /// <summary>
        /// Holds one offset per sensor, in currentState.sensors order, right-multiplied onto each
        /// raw rotation. It is reallocated to identity whenever the sensor count changes, which
        /// discards captured zeros.
        /// </summary>
        Quaternion[] rotationoffsets;
        /// <summary>
        /// The Zero button sets this. Update consumes it for one frame and resets it at its end.
        /// </summary>
        public bool capturestate;
        /// <summary>
        /// The Clear button sets this. Update never resets it, so offsets are forced to identity
        /// every frame until Zero is pressed.
        /// </summary>
        public bool clearstate;
        /// <summary>
        /// objID and Objects are parallel arrays built by MakeBoxes from sensor HEX IDs. flags,
        /// stats, graphs and accels share the same indices.
        /// </summary>
        public string[] objID;
        public Transform[] Objects;
        string[] stats;
        float[] flags;
        graphTexture[] graphs;
        graphTexture[] accels;
        public GameObject prefab;
        graphTexture netspeed;
        public Transform worldGizmo;
        public Vector3 VectorOffset;
        public bool makebox;
        public Vector3 localOffset;

        /// <summary>
        /// Applied as a leading rotation to every sensor quaternion. The OnGUI slider drives its x
        /// value between 0 and -90.
        /// </summary>
        public Vector3 worldeuler = Vector3.zero;
        public float vectorsScale = 1f;
        public float cameraheight = 1f;

        Vector3 avgFw, avgUp;
        /// <summary>
        /// The reference rotation that every sensor is compared against in the second pass of
        /// Update.
        /// </summary>
        Quaternion AvgRot = Quaternion.identity;
        /// <summary>
        /// Index in sensor order. Clicking a box in OnGUI sets it while the selected-sensor mode is
        /// active.
        /// </summary>
        public int useSelectedSensor;

        public bool useAverageSensor = true;
        public bool updateCompareSensor = true;

        public Vector3 accelEuler;
        public Vector3 magEuler;
        public bool mauricoPose = true;
        public bool drawVectors;
        public float camMinSize = 3f;
        public float camBuffer = 1f;

        public Vector3 localEulerOffset;

        float nextfpstime;

        /// <summary>
        /// Values are in degrees. An angle error at Min gives flag 0 and one at Max gives flag 1;
        /// with the defaults, an error of 6 gives 0.5.
        /// </summary>
        public static float AngleDeviationThresholdMin = 4.0f;
        public static float AngleDeviationThresholdMax = 8.0f;
        /// <summary>
        /// These are keyed by sensor address. Update adds an entry the first time an address is
        /// seen and never removes it.
        /// </summary>
        private Dictionary<byte,bool> headingFailingMin = new Dictionary<byte,bool>();
        private Dictionary<byte,bool> headingFailingMax = new Dictionary<byte,bool>();
        private Dictionary<byte,float> headingOffset = new Dictionary<byte,float>();

        /// <summary>
        /// The explicit interface property forwards to the MonoBehaviour's own enabled flag.
        /// </summary>
        bool IJudgeSensorHeading.enabled {
            get { return this.enabled; }
            set { this.enabled = value; }
        }


        #region Support
        /// <summary>
        /// Null entries are skipped, so slots whose boxes were already destroyed do no harm.
        /// </summary>
        void destroyList(Transform[] objs)
        {
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i] != null) Destroy(objs[i].gameObject);
            }
        }

        /// <summary>
        /// The sum skips null boxes, but the divisor is the full array length.
        /// </summary>
        Vector3 avgPos()
        {
            Vector3 R = Vector3.zero;
            for (int i = 0; i < Objects.Length; i++)
            {
                if (Objects[i] != null) R += Objects[i].position;
            }
            return R / Objects.Length;
        }

        /// <summary>
        /// Returns the HumanBodyBones name of the first SensorMap slot that holds id or "MCU"+id.
        /// With setSensorMapDefault, id "A0" sits at index Hips and yields "Hips". Unmapped IDs
        /// fall through to four fixed names and then to "...".
        /// </summary>
        string bonenamefromid(string id)
        {
            for (int i = 0; i < SensorMap.Length; i++)
            {
                if (SensorMap[i] == id) return ((HumanBodyBones)i).ToString();
                if (SensorMap[i] == "MCU" + id) return ((HumanBodyBones)i).ToString();
            }
            if (id == "60") return "RightChest";
            if (id == "20") return "LeftChest";
            if (id == "00") return "LeftHip";
            if (id == "80") return "RightHip";

            return "...";
        }
        #endregion


        #region Controller
        /// <summary>
        /// Rebuilds every per-sensor array from currentState.sensors order, so index i means the
        /// same sensor in objID, Objects, flags, stats, graphs and accels. Old boxes are destroyed
        /// and old graphs killed first.
        /// </summary>
        void MakeBoxes()
        {
            destroyList(Objects);
            List<string> ids = new List<string>();
            foreach (var sensor in currentState.sensors)
            {
                string MCUsHEX = sensor.HEX;
                ids.Add(MCUsHEX);
            }
            if (graphs != null && graphs.Length != 0)
            {
                foreach (var gtex in graphs)
                {
                    if (gtex != null) gtex.Kill();
                }
                graphs = null;
            }

            if (accels != null && accels.Length != 0)
            {
                foreach (var gtex in accels)
                {
                    if (gtex != null) gtex.Kill();
                }
                accels = null;
            }

            objID = ids.ToArray();
            Objects = new Transform[objID.Length];
            flags = new float[objID.Length];
            stats = new string[objID.Length];
            graphs = new graphTexture[objID.Length];
            accels = new graphTexture[objID.Length];
            for (int i = 0; i < graphs.Length; i++)
            {
                // The 64×32 size matches the rectangles OnGUI uses to draw these graphs.
                graphs[i] = new graphTexture(64, 32, -1, 1, Color.clear);
                accels[i] = new graphTexture(64, 32, -1, 1, Color.clear);
            }

            for (int i = 0; i < Objects.Length; i++)
            {
                Vector3 pos = Vector3.zero;
                GameObject BoxGameObject = Instantiate(prefab, pos, Quaternion.identity);
                Objects[i] = BoxGameObject.transform;
                // Boxes are parented to the "Inspector" object that Start created above the
                // camera.
                Objects[i].parent = myCamera.transform.parent;
                // Box i sits i units along local -x, so the row runs from x 0 to -(n-1). The same
                // spacing is used for Modelpos in Update.
                Objects[i].localPosition = pos + Vector3.left * (i * 1.0f);
            }
            // Lets Unity free assets no longer referenced, such as those left by the killed
            // graphs.
            Resources.UnloadUnusedAssets();
        }

        void Start()
        {
            AvgRot = Quaternion.identity;
            rotationoffsets = new Quaternion[0];
            netspeed = new graphTexture(128, 128, 50, 200, Color.clear);

            // This parent carries the camera and, later, every box.
            GameObject cameraparentForOffsetLevelManager = new GameObject("Inspector");

            GameObject camgo = new GameObject("Camera");
            myCamera = camgo.AddComponent<Camera>();
            myCamera.transform.parent = cameraparentForOffsetLevelManager.transform;
            myCamera.orthographic = true; // test orth camera.
            // A depth of 100 with depth-only clearing draws this view on top of cameras with lower
            // depth.
            myCamera.depth = 100;
            myCamera.clearFlags = CameraClearFlags.Depth;

            myCamera.stereoTargetEye = StereoTargetEyeMask.None;
            // The camera renders only layer 5.
            myCamera.cullingMask = (
               1 << 5   // ui
            );
        }

        void RemoveSuit()
        {
        }

        public override void LinkEnabled()
        {
            base.LinkEnabled();
            // The inspector camera is shown and hidden together with the link state.
            myCamera.gameObject.SetActive(true);
        }
        public override void LinkDisabled()
        {
            base.LinkDisabled();
            myCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes rotation, stats and flag to every box whose ID equals id. sensorposition ends as
        /// the last match's world position, or zero if nothing matches. Update uses it as the
        /// origin of the arrows.
        /// </summary>
        void setTransform(string id, Quaternion rotation, Vector3 acceleration, string info, float flag, out Vector3 sensorposition)
        {
            sensorposition = Vector3.zero;
            for (int i = 0; i < objID.Length; i++)
            {
                // The length and null checks matter because the arrays can lag behind the sensor
                // list until MakeBoxes runs at the end of Update.
                if (objID[i] == id && Objects != null && Objects.Length > i && Objects[i] != null)
                {
                    Objects[i].rotation = rotation;
                    stats[i] = info;
                    flags[i] = flag;
                    sensorposition = Objects[i].position;

                    if (_doGraph)
                    {
                        Vector3 globalUp = rotation * Vector3.up;
                        Vector3 globalFw = rotation * Vector3.forward;
                        Vector3 flattenedGup = new Vector3(globalUp.x, 0, globalUp.z).normalized;
                        // Gives the signed heading of the tilted up axis about world up. If up
                        // tilts toward +x, flattenedGup is right, so yAngle is 90 and the plotted
                        // value is 0.25.
                        float yAngle = Vector3.Angle(Vector3.forward, flattenedGup) * Mathf.Sign(Vector3.Dot(flattenedGup, Vector3.right));
                        // Gives the unsigned tilt of the up axis from vertical, from 0 to 180.
                        float xAngle = Vector3.Angle(Vector3.up, globalUp);
                        Vector3 leftaxis = Vector3.Cross(globalUp, flattenedGup);

                        // Gives the twist of the forward axis around the tilted up axis, signed by
                        // which side of leftaxis it lies on.
                        float zAngle = Vector3.Angle(Vector3.Cross(leftaxis, globalUp), globalFw) * Mathf.Sign(Vector3.Dot(globalFw, leftaxis));

                        graphs[i].plot(yAngle / 360, Color.blue);
                        graphs[i].plot(xAngle / 3, Color.red);
                        graphs[i].plot(zAngle, Color.green);
                        graphs[i].advance();

                        // Each acceleration axis gets its own colour on the second graph.
                        accels[i].plot(acceleration.x, Color.magenta);
                        accels[i].plot(acceleration.y, Color.yellow);
                        accels[i].plot(acceleration.z, Color.cyan);
                        accels[i].advance();
                    }
                }
            }
        }
        #endregion
        #region Updates

        /// <summary>
        /// Tests whether the suit is connected (.raw()   or .body() )
        /// else it will disable this script
        /// </summary>
        void testSuitConnection()
        {
            // Disabling the component only stops later frames; the current Update still runs to
            // completion.
            if (!actor.actorVisible)
            {
                this.enabled = false;
            }
            if (currentState.sensors == null)
            {
                // An empty array lets the loops and the Length reads in Update work when no
                // sensors are present.
                currentState.sensors = new MCU[]{ };
            }
        }

        void FixedUpdate()
        {
            // Game time throttles the plot to four samples per second. A gray line at 100 is drawn
            // beside the FPS, which is green at 110 or above, yellow above 90 and red otherwise;
            // 95 shows yellow.
            if (Time.time > nextfpstime)
            {
                Color c = actor.FPS >= 110 ? Color.green : (actor.FPS > 90 ? Color.yellow : Color.red);
                netspeed.plot(100, Color.gray);
                netspeed.plot(actor.FPS, c);
                netspeed.advance();
                nextfpstime = Time.time + 0.25f;
            }
        }

        private void Update()
        {
            testSuitConnection();
            // The accelerometer and magnetometer arrows are drawn only when neither fuse data nor
            // the body model is in use.
            bool doDebugDrawLines = !currentState.isUsingFuseData && !currentState.isRunningBodyModel;

            Quaternion eulerRot = Quaternion.Euler(worldeuler);

            int numSensors = currentState.sensors.Length;
            if (rotationoffsets.Length != numSensors)
            {
                rotationoffsets = new Quaternion[numSensors];
                for (int i = 0; i < rotationoffsets.Length; i++)
                {
                    rotationoffsets[i] = Quaternion.identity;
                }
            }

            // The first pass builds the reference. It uses offsets from the previous frame,
            // because Zero is applied only in the second pass.
            avgFw = Vector3.zero;
            avgUp = Vector3.zero;

            int sensorID = 0;
            foreach (var sensor in currentState.sensors)
            {
                Quaternion rotation = eulerRot * sensor.UnityQuaternion;

                bool validData = true;

                Vector3 pos = sensor.UnityPosition;

                // Offset by set offset:
                rotation *= rotationoffsets[sensorID];

                // In selected-sensor mode the reference is that sensor's offset rotation. When
                // updateCompareSensor is off, AvgRot keeps its old value.
                if (!useAverageSensor && useSelectedSensor == sensorID && updateCompareSensor)
                    AvgRot = rotation;

                if (validData)
                {
                    // Summing the forward and up vectors gives a mean orientation. For two sensors
                    // yawed +10° and -10°, the forwards sum along +z and the reference has zero
                    // yaw.
                    avgFw += (rotation * Vector3.forward);
                    avgUp += (rotation * Vector3.up);
                }

                sensorID++;
            }
            // With no sensors, or with updating switched off, AvgRot keeps its last value.
            if (sensorID > 0 && updateCompareSensor && useAverageSensor)
                AvgRot = Quaternion.LookRotation(avgFw.normalized, avgUp.normalized);

            sensorID = 0;
            foreach (var sensor in currentState.sensors)
            {
                // HEADING FAILING JUDGE LOGIC
                if (!headingOffset.ContainsKey(sensor.addr))
                {
                    headingOffset.Add(sensor.addr, 0F);
                    headingFailingMin.Add(sensor.addr, false);
                    headingFailingMax.Add(sensor.addr, false);
                }
                // The three values are cleared for each sensor present before being recomputed
                // below.
                headingOffset[sensor.addr] = 0F;
                headingFailingMin[sensor.addr] = false;
                headingFailingMax[sensor.addr] = false;

                Vector3 Modelpos = Vector3.zero + Vector3.left * (sensorID * 1.0f);
                Quaternion rotation = eulerRot * sensor.UnityQuaternion;
                Vector3 globalpos = sensor.UnityPosition;

                if (capturestate)
                {
                    // The raw rotation is used here, so rotation*offset afterwards equals
                    // Euler(0,180,0) for every sensor. All sensors then read as aligned.
                    rotationoffsets[sensorID] = Quaternion.Inverse(rotation) * Quaternion.Euler(0, 180, 0);
                }

                if (clearstate)
                {
                    rotationoffsets[sensorID] = Quaternion.identity;
                }

                rotation *= rotationoffsets[sensorID];

                Vector3 localpos = transform.position;
                Vector3 pos = Modelpos + localpos;

                // Each value is an unsigned angle from 0 to 180. The first is the full rotation
                // difference; the other three compare matching local axes.
                float angleErrorPerSensor = Quaternion.Angle(rotation, AvgRot);
                float DiffPitch = Vector3.Angle(rotation * Vector3.forward, AvgRot * Vector3.forward);
                float DiffRoll = Vector3.Angle(rotation * Vector3.up, AvgRot * Vector3.up);
                float DiffYaw = Vector3.Angle(rotation * Vector3.right, AvgRot * Vector3.right);

                // Line order: the three axis differences, the total error, the position, the
                // magnetometer magnitude and shootingAngle.
                string stats = "\n";
                stats += Mathf.FloorToInt(DiffYaw) + "\n" + Mathf.FloorToInt(DiffRoll) + "\n" + Mathf.FloorToInt(DiffPitch) + "\n\n";
                stats += Mathf.FloorToInt(angleErrorPerSensor) + "\n\n";
                stats += "Position:\n" + globalpos.x.ToString("##.##") + "\n" + globalpos.y.ToString("##.##") + "\n" + globalpos.z.ToString("##.##") + "\n";
                stats += sensor.magnetometer.magnitude.ToString("#.##") + "\n";
                // This is 0 when the magnetometer vector is perpendicular to -acceleration. An
                // angle of 120 between them gives 30.
                float shootingAngle = Vector3.Angle(sensor.magnetometer, -sensor.acceleration) - 90f;
                stats += shootingAngle + "\n";

                // localOffset changes only the displayed box rotation. InverseLerp clamps, so an
                // error of 2 gives flag 0, 6 gives 0.5 and 10 gives 1.
                setTransform(sensor.HEX, rotation * Quaternion.Euler(localOffset), sensor.UnityAcceleration, stats,
                    Mathf.InverseLerp(AngleDeviationThresholdMin, AngleDeviationThresholdMax, angleErrorPerSensor), out var sensorposition);
                
                // HEADING FAILING JUDGE LOGIC
                headingOffset[sensor.addr] = angleErrorPerSensor;
                // With the default thresholds, an error of 6° sets only the Min flag, while 9°
                // sets both.
                if (angleErrorPerSensor > AngleDeviationThresholdMax)
                {
                    headingFailingMax[sensor.addr] = true;
                }

                if (angleErrorPerSensor > AngleDeviationThresholdMin)
                {
                    headingFailingMin[sensor.addr] = true;
                }

                {
                    Vector3 accel = sensor.acceleration;
                    // Gravity is taken as the negated, normalized acceleration.
                    Vector3 rawgrav = -accel.normalized;
                    Vector3 rawup = sensor.magnetometer / 0.455f;
                    Vector3 rawmag = rawup.normalized;
                    // The double cross product leaves the part of the magnetometer direction that
                    // is perpendicular to gravity.
                    Vector3 leftdir = Vector3.Cross(Vector3.Cross(rawgrav, rawmag), rawgrav);

                    Quaternion leftrot = Quaternion.FromToRotation(leftdir, Vector3.right);
                    // leftrot turns that perpendicular direction onto +x. The second rotation then
                    // turns gravity onto up, and worldeuler is applied last.
                    Quaternion rot = eulerRot * Quaternion.FromToRotation(leftrot * rawgrav, Vector3.up) * leftrot;

                    // Arrows are skipped when the scaled magnetometer length is 10 or more.
                    if (doDebugDrawLines && rawup.magnitude < 10)
                    {
                        Vector3 upduoToAccel = rot * (Vector3.back);
                        Arrow.Draw(sensorposition, upduoToAccel, Color.blue);
                        Vector3 gravAxis = rot * (Vector3.down);
                        Arrow.Draw(sensorposition, gravAxis, Color.green);
                        Vector3 duosUpAxisFlat = rot * (rawup);
                        Arrow.Draw(sensorposition, duosUpAxisFlat, Color.yellow);
                    }
                }

                sensorID++;
            }

            // Boxes are rebuilt when the count changes or the first sensor's ID differs; a reorder
            // of any later sensors alone does not trigger this. The camera's x is then centred on
            // the boxes.
            if (sensorID != objID.Length || (sensorID > 0 && currentState.sensors[0].HEX != objID[0]))
            {
                MakeBoxes();
                Vector3 tempavgpos = avgPos();
                Vector3 curpos = myCamera.transform.position;
                myCamera.transform.position = new Vector3(tempavgpos.x, curpos.y, curpos.z);
                Debug.Log("updates boxes");
            }

            // The rays show the reference axes at this component's position in the scene view.
            Debug.DrawRay(transform.position, (AvgRot * Vector3.forward) * 2f, Color.blue);
            Debug.DrawRay(transform.position, (AvgRot * Vector3.up) * 2f, Color.green);
            Debug.DrawRay(transform.position, (AvgRot * Vector3.right) * 2f, Color.red);

            // The inspector toggle forces one rebuild and then clears itself.
            if (makebox)
            {
                MakeBoxes();
                makebox = false;
            }
            UpdateCamera();
            if (worldGizmo)
                worldGizmo.rotation = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(worldeuler);

            // Reset bool flags.
            capturestate = false;
        }
        #endregion
        #region GUI

        /// <summary>
        /// The bounds start at the first transform with zero size and grow to cover the rest. An
        /// empty array gives default bounds.
        /// </summary>
        Bounds objBounds(Transform[] transforms)
        {
            if (transforms.Length == 0) return default;
            Bounds R = new Bounds(transforms[0].position, Vector3.zero);
            for (int i = 1; i < transforms.Length; i++)
            {
                if (transforms[i] != null)
                {
                    R.Encapsulate(transforms[i].position);
                }
            }
            return R;
        }

        void UpdateCamera()
        {

            if (myCamera == null || Objects.Length == 0)
                return;
            Bounds bounds = objBounds(Objects);
            // The camera sits 5 + extents.z behind the centre and cameraheight above it.
            myCamera.transform.position = bounds.center - Vector3.forward * (5 + bounds.extents.z) + Vector3.up * cameraheight;
            float aspect = 1f * Screen.width / Screen.height;
            float width = (bounds.extents.x + camBuffer) / aspect;
            float height = (bounds.extents.y + camBuffer);
            // orthographicSize is half the view height, so the width term is divided by the aspect
            // ratio. For ten boxes (extents.x 4.5), camBuffer 1 and a 16:9 screen, width is
            // 5.5/1.778 = 3.09; that beats camMinSize 3.
            myCamera.orthographicSize = Mathf.Max(Mathf.Max(width, height), camMinSize);
        }

        float roundto(float v, float step)
        {
            return Mathf.Round(v / step) * step;
        }

        void OnGUI()
        {
            if (!actor.actorVisible || myCamera == null)
            {
                return;
            }

            for (int i = 0; i < Objects.Length; i++)
            {
                if (Objects[i] != null)
                {
                    GUI.color = Color.white;
                    Vector3 pos = Objects[i].position;
                    // Screen y starts at the bottom, while GUI y starts at the top, hence the
                    // Screen.height - v.y terms.
                    Vector2 v = myCamera.WorldToScreenPoint(pos);
                    // Even indices get an extra leading line, which staggers neighbouring labels
                    // vertically.
                    GUI.Label(new Rect(v.x - 35, Screen.height - v.y - 40, 100, 60), ((i % 2 == 0) ? "\n" : "") + bonenamefromid(objID[i]));
                    if (_doGraph)
                    {
                        Rect pr = new Rect(v.x - 32, Screen.height - v.y - 100, 64, 32);
                        graphs[i].drawGUI(pr);
                        Rect rr = new Rect(v.x - 32, Screen.height - v.y - 140, 64, 32);
                        accels[i].drawGUI(rr);
                    }
                    // The label shades from white to red as the deviation flag rises from 0 to 1.
                    GUI.color = Color.Lerp(Color.white, Color.red, flags[i]);
                    GUI.Label(new Rect(v.x - 20, Screen.height - v.y + 50, 60, 250), objID[i] + "\n" + stats[i]);
                }
            }

            GUI.color = Color.white;
            GUILayout.BeginArea(new Rect(Screen.width - 100, Screen.height - 128, 100, 128));
            if (GUILayout.Button("TestMode"))
            {
                hubTestMode();
            }

            if (GUILayout.Button("Zero"))
            {
                capturestate = true;
                clearstate = false;
            }
            if (GUILayout.Button("Clear"))
            {
                clearstate = true;
                capturestate = false;
            }

            // Switches between the averaged reference and the selected sensor.
            if (GUILayout.Button(useAverageSensor ? "usingAverage" : "using #" + useSelectedSensor))
            {
                useAverageSensor = !useAverageSensor;
            }

            // Switches whether AvgRot is recomputed each frame; when off, the reference stays
            // frozen.
            if (GUILayout.Button(updateCompareSensor ? "Hold Ref" : "Keeping Ref"))
            {
                updateCompareSensor = !updateCompareSensor;
            }
            GUILayout.EndArea();

            netspeed.drawGUI(new Rect(Screen.width - 128 - 128 - 2, Screen.height - 128, 128, 128));

            // The top of the slider is 0 and the bottom is -90.
            worldeuler.x = GUI.VerticalSlider(new Rect(Screen.width - 128 - 2, Screen.height - 100, 30, 80), worldeuler.x, 0, -90);

            if (!useAverageSensor &&  updateCompareSensor)
            {
                // The colour is set to clear so the buttons below are invisible but still
                // clickable over each box. Each side is Screen.width/(count+1), so 15 boxes on a
                // 1920-pixel screen gives 120 pixels.
                GUI.color = Color.clear;
                int sideLength = Screen.width / (Objects.Length + 1);
                for (int i = 0; i < Objects.Length; i++)
                {
                    if (Objects[i] != null)
                    {
                        Vector2 v = myCamera.WorldToScreenPoint(Objects[i].position);
                        v.y = Screen.height - v.y;
                        if (GUI.Button(new Rect(v.x - sideLength / 2, v.y - sideLength / 2, sideLength, sideLength), i.ToString()))
                        {
                            useSelectedSensor = i;
                            // When buttons overlap, only the first hit is taken.
                            break;
                        }
                    }
                }
            }

        }
        #endregion
        #region HubCommands
        void hubTestMode()
        {
            Debug.Log("test mode");
            // Invoke looks the methods up by name, so these strings must match Nobody and Setraw.
            // The second call runs one second after the first.
            Invoke("Nobody", 0);
            Invoke("Setraw", 1);
        }
        void Nobody()
        {
            SendTo.Only(actor).RequestNoBodyData();
        }
        void Setraw()
        {
            SendTo.Smartsuit(actor).RequestRawData();
        }
        #endregion

        /// <summary>
        /// Fills 21 slots indexed by HumanBodyBones. Each ID is one of the constants below followed
        /// by a digit, and sat is empty, so Hips gets "A0".
        /// </summary>
        [ContextMenu("Pupulate Sensormap")]
        void setSensorMapDefault()
        {
            SensorMap = new string[21];
            string sat = "";
            const string co = "0", lu = "2", tl = "4", th = "6", ti = "8", ra = "A";

            //spine and head
            SensorMap[(int) HumanBodyBones.Hips] = sat + ra + "0";
            SensorMap[(int) HumanBodyBones.Spine] = sat + ra + "1";
            SensorMap[(int) HumanBodyBones.Chest] = sat + ra + "2";
            SensorMap[(int) HumanBodyBones.Neck] = sat + ra + "3";
            SensorMap[(int) HumanBodyBones.Head] = sat + tl + "0";

            //left leg
            SensorMap[(int) HumanBodyBones.LeftUpperLeg] = sat + co + "1";
            SensorMap[(int) HumanBodyBones.LeftLowerLeg] = sat + co + "2";
            SensorMap[(int) HumanBodyBones.LeftFoot] = sat + co + "3";

            //right leg
            SensorMap[(int) HumanBodyBones.RightUpperLeg] = sat + ti + "1";
            SensorMap[(int) HumanBodyBones.RightLowerLeg] = sat + ti + "2";
            SensorMap[(int) HumanBodyBones.RightFoot] = sat + ti + "3";

            //left arm
            SensorMap[(int) HumanBodyBones.LeftShoulder] = sat + lu + "1";
            SensorMap[(int) HumanBodyBones.LeftUpperArm] = sat + lu + "2";
            SensorMap[(int) HumanBodyBones.LeftLowerArm] = sat + lu + "3";
            SensorMap[(int) HumanBodyBones.LeftHand] = sat + lu + "4";

            //right arm
            SensorMap[(int) HumanBodyBones.RightShoulder] = sat + th + "1";
            SensorMap[(int) HumanBodyBones.RightUpperArm] = sat + th + "2";
            SensorMap[(int) HumanBodyBones.RightLowerArm] = sat + th + "3";
            SensorMap[(int) HumanBodyBones.RightHand] = sat + th + "4";
        }

        #region Judge Public Members

        public bool IsHeadingFailingMin(byte sensorAddr)
        {
            // An address never seen in Update returns false.
            return headingFailingMin.ContainsKey(sensorAddr) && headingFailingMin[sensorAddr];
        }
        public bool IsHeadingFailingMax(byte sensorAddr)
        {
            return headingFailingMax.ContainsKey(sensorAddr) && headingFailingMax[sensorAddr];
        }
        public float GetHeadingOffset(byte sensorAddr)
        {
            // An address never seen returns -1. Otherwise the result is the last angle error in
            // degrees, from 0 to 180.
            if (!headingOffset.ContainsKey(sensorAddr))
                return -1F;
            return headingOffset[sensorAddr];
        }
        
        #endregion

    }
}
