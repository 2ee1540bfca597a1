/*
 * Drives a skeleton from suit sensor rotations and corrects where its hip sits using camera
 * tracking. BeginPuppet builds the rig, optionally from a prefab, and gathers its bones plus the
 * monkey points. Once a suit is assigned, Update runs InputUpdate each frame. InputUpdate rebuilds
 * the offset rotations, folds new camera frames into smoothed position and heading offsets, and
 * poses bones from mapped rotations. It then places the hip, either by pinning the lowest monkey
 * point or from recorded hip history, and smooths it. OnEnable must create the offset and history
 * buffers before any update, and Start stores the T-pose that TposeCallib later uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhysActorPuppet : ActorPuppet
{
    #region REFERENCES

    [System.NonSerialized]
    JalvorixSuit suit;
    public JalvorixSuit Suit { get => suit; set => suit = value; }

    #endregion REFERENCES

    [Header("Presets for sensor mapping (Legacy)")]
    public sensorpreset sensormappreset;

    //Delta camera support
    public Transform[] cameras;

    /// <summary>
    /// Built lazily by SetupCameraUnits on the first Update; each entry pairs a tracked camera ID
    /// with a camera transform inside the rig.
    /// </summary>
    CameraUnit[] cameraUnits;

    /// <summary>
    /// A struct, so updateCameraUnitOffset takes it by ref to write frame back into the array;
    /// frame holds the last camera frame consumed, so each frame is applied once.
    /// </summary>
    internal struct CameraUnit
    {
        public Transform boneCamera;
        public Transform offsetBone;
        public string cameraID;
        public Color color;
        public int frame;
    }

    public GameObject PrefabPuppet;

    /// <summary>
    /// Seconds left before the pinned point may switch again; set to 0.05 after a switch, which is
    /// about three frames at 60 fps.
    /// </summary>
    float monkeyChangeAge = 0.0f;
    /// <summary>
    /// Time offset used to read sensors and hip history when aligning to a camera; InputUpdate
    /// clamps it to the range -1 to -0.01.
    /// </summary>
    public float camera_rewind = -0.5f;

    /// <summary>
    /// Index into allMonkeyPoints that is currently pinned; it starts at 15, so with Monkey on,
    /// allMonkeyPoints needs more than 15 entries.
    /// </summary>
    int monkeybone = 15;
    Vector3 monkeyPosition = Vector3.zero;

    /// <summary>
    /// Puppet bones first, then the non-null monkey points, so indices below the bone count still
    /// name bones.
    /// </summary>
    Transform[] allMonkeyPoints;

    public JalvorixSuit.positionBuffer hipPosHistory;

    SmoothingSpring hipSpring = new SmoothingSpring();
    public bool SpringSmoothing = true;

    /// <summary>
    /// Eased toward offset_Rotation every frame and premultiplied onto the hip; Heading reads and
    /// writes its yaw.
    /// </summary>
    Quaternion applied_Rotation_offset = Quaternion.identity;
    Vector3 offset_Position;
    Quaternion offset_Rotation;
    Vector3 applied_Position_offset;
    Vector3 dampedPosition = Vector3.up;
    Vector3 dampedVelocity = Vector3.zero;
    public bool DampSmoothing = false;

    public bool showStepChange = false;

    /// <summary>
    /// Both count down toward zero and drive the skin colour fade that flags step changes and
    /// camera updates.
    /// </summary>
    float stepcooldown, camrcooldown;

    SkinnedMeshRenderer skin;

    /// <summary>
    /// When above 1, rotations come from the multi-sample lookup and the time argument is ignored.
    /// </summary>
    public int UseRoationSamples = 1;

    protected override void BeginPuppet()
    {
        // Stays empty when no MonkeyContainer is found, so allMonkeyPoints then holds only bones.
        Transform[] monkeypoints = new Transform[0];
        if (PrefabPuppet)
        {
            // The prefab is parented as a child named Root and scaled uniformly by Height; its
            // root must carry a MonkeyContainer, whose monkeys supply the extra contact points.
            GameObject go = (GameObject)Instantiate(PrefabPuppet, transform.position, transform.rotation);
            go.name = "Root";
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one * Height;
            skin = go.GetComponent<SkinnedMeshRenderer>();

            MonkeyContainer mk = go.GetComponent<MonkeyContainer>();
            monkeypoints = mk.monkeys;
        }
        else
        {
            skin = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            MonkeyContainer mk = gameObject.GetComponentInChildren<MonkeyContainer>();
            if (mk)
            {
                monkeypoints = mk.monkeys;
            }
        }

        _puppet = new Puppet(this.transform);
        // Bones are listed first so their indices match Puppet.Limp values; null monkey points are
        // dropped here.
        List<Transform> allms = new List<Transform>(_puppet.Bones);
        if (monkeypoints != null)
        {
            for (int i = 0; i < monkeypoints.Length; i++)
            {
                if (monkeypoints[i] != null)
                {
                    allms.Add(monkeypoints[i]);
                }
            }
        }
        allMonkeyPoints = allms.ToArray();

        Debug.Log("Phys puppet created");
    }

    public enum sensorpreset
    {
        salto,
        udoo1,
        udoo2
    }

    [ContextMenu("Sensormap preset")]
    public void Setsensormap()
    {
        switch (sensormappreset)
        {
            default:
                break;
            case sensorpreset.salto:
                SensorMap = new string[] {
                                            "60","","30","","31",
                                            "20",
                                    "21","22","23","40",
                            "41","42","43",
                    "11", "12","13","",
            "51","52","53",""
                                        };
                break;

            case sensorpreset.udoo1:
                SensorMap = new string[] {
                                            "45","","29","","47","",
                                            "22",
                                    "28","40","",
                            "21","26","30",
                    "31", "20",
            "41","","24","25",
    "42",""
                                        };
                break;

            case sensorpreset.udoo2:
                SensorMap = new string[] {
                                            "12","","27","","07","",
                                            "08",
                                    "43","44","",
                            "02","09","48",
                    "04", "06",
            "05","","01","14",
    "03",""
                                        };
                break;
        }
    }

    /// <summary>
    /// Needs SetupCameraUnits to have run; each unit is updated in place with the current
    /// camera_rewind.
    /// </summary>
    internal void updateCameraUnitOffset()
    {
        for (int i = 0; i < cameraUnits.Length; i++)
        {
            updateCameraUnitOffset(ref cameraUnits[i], camera_rewind);
        }
    }

    /// <summary>
    /// Acts only when the camera reports a new frame. It poses the skeleton and places the hip at
    /// the same rewound time, then snaps the hip so the unit's camera bone matches the Rodrigues
    /// pose. The hip's resulting shift and turn are pushed into the offset buffers, whose smoothed
    /// samples InputUpdate eases in.
    /// </summary>
    internal void updateCameraUnitOffset(ref CameraUnit unit, float rewind)
    {
        var cam = suit.getCamera(unit.cameraID);
        if (cam.frame != unit.frame)
        {
            unit.frame = cam.frame;
            suit.cameras[unit.cameraID] = cam;

            //Calculate delta angles between sensor and camera tracking in a stable manner.
            //calculate relative camera position
            Transform bHip = _puppet.Bone(Puppet.Limp.Hip);
            PoseSkeleton(rewind);
            bHip.position = hipPosHistory.atTime(rewind);

            //Save for after we align cameras.
            Vector3 offsetBonePositionBefore = unit.offsetBone.position;
            // Captured before AlignToBodyTo moves the hip, so the change it causes can be measured
            // afterward.
            Quaternion offsetBoneRotationBefore = unit.offsetBone.rotation;

            //rodriguez , a 3d hunch.
            Vector3 Position;
            Quaternion Rotation;
            rodrigues.transform(out Position, out Rotation, cam.Rvec, cam.Tvec, scaleMagicNumber);

            //Align body parts
            AlignToBodyTo(bHip, unit.boneCamera, Position, Rotation);

            if (showCameraUpdates)
            {
                DrawSkeletonDebug(unit.color, 0.2f);
                camrcooldown = 1f;
            }

            //Calculate difference after update
            Vector3 Moved_offset = unit.offsetBone.position;
            Quaternion Rotated_Offset = unit.offsetBone.rotation * Quaternion.Inverse(offsetBoneRotationBefore);
            // The rotation change is stored as a forward direction, so the buffer's sample
            // combines directions and heading then rebuilds a yaw-only rotation.
            rotationOffset.Add(Rotated_Offset * Vector3.forward);

            //smooth it (I'm clamping forward direction with Quaternion.LookRotation on reconstruct)
            offset_Rotation = heading(rotationOffset.Sample(9));

            Vector3 Offset_differential = Moved_offset - offsetBonePositionBefore; //get offset difference
            positionOffset.Add(Offset_differential);
            offset_Position = positionOffset.Sample(3); //slight smoothing of surprise changes in correction
            // Height is zeroed so the camera correction only slides the hip sideways; vertical
            // placement comes from the pose and the pinning.
            offset_Position.y = 0;
        }
    }

    #region DEBUG_CAMERA_OFFSET_VISUALIZED

    /// <summary>
    /// Turns the rotation's forward into a yaw-only rotation.
    /// </summary>
    internal Quaternion heading(Quaternion rot)
    {
        Vector3 v = rot * Vector3.forward;
        return heading(v);
    }

    /// <summary>
    /// A direction pointing straight up or down flattens to zero, which LookRotation cannot turn
    /// into a heading.
    /// </summary>
    internal Quaternion heading(Vector3 dir)
    {
        dir.y = 0;
        return Quaternion.LookRotation(dir);
    }

    /// <summary>
    /// Takes the first two transforms in the hierarchy, including this one, whose names contain
    /// "Camera". The first becomes "left" and the second "right", and both use the hip as their
    /// offset bone. If fewer than two are found, boneCamera stays null. cameraIsSetup makes this
    /// run once.
    /// </summary>
    private void SetupCameraUnits()
    {
        var childTransforms = GetComponentsInChildren<Transform>();
        cameras = new Transform[2];
        int i = 0;
        foreach (var t in childTransforms)
        {
            if (i < 2 && t.gameObject.name.Contains("Camera"))
            {
                cameras[i++] = t.gameObject.transform;
            }
        }

        cameraUnits = new CameraUnit[2];
        string[] cameraID = new string[] { "left", "right" };
        for (int i2 = 0; i2 < cameraUnits.Length; i2++)
        {
            cameraUnits[i2].cameraID = cameraID[i2];
            cameraUnits[i2].boneCamera = cameras[i2];
            cameraUnits[i2].offsetBone = _puppet.Bones[(int)Puppet.Limp.Hip];
            cameraUnits[i2].color = i2 == 0 ? Color.green : Color.magenta;
        }
        cameraIsSetup = true;
    }

    #endregion DEBUG_CAMERA_OFFSET_VISUALIZED

    /// <summary>
    /// Runs on every enable, so the offset and hip history buffers start empty again; they hold 10,
    /// 10 and 120 entries.
    /// </summary>
    private void OnEnable()
    {
        positionOffset = new JalvorixSuit.positionBuffer(10);
        rotationOffset = new JalvorixSuit.positionBuffer(10);
        hipPosHistory = new JalvorixSuit.positionBuffer(120);
    }

    /// <summary>
    /// Swapping IDs makes each camera transform consume the other camera's tracking; Update calls
    /// this whenever flipcameras changes.
    /// </summary>
    public void FlipCameraNames()
    {
        if (cameraUnits.Length == 2)
        {

            string tempID = cameraUnits[0].cameraID;
            string tempID2 = cameraUnits[1].cameraID;
            cameraUnits[0].cameraID = tempID2;
            cameraUnits[1].cameraID = tempID;

            Debug.Log("Cameras Fliped!");
        }
        else
        {
            Debug.Log("Camera count differs from 2, don't know how to handle :(");
        }
    }

    /// <summary>
    /// With two colours and two map entries, a colour is copied only from a buffer with time above
    /// zero, that is one that has received data. Otherwise both arrays are reset to two entries, so
    /// the next call takes the first branch.
    /// </summary>
    void getColors()
    {
        if (_puppet.Colors.Length == 2 && ColorMap.Length == 2)
        {
            JalvorixSuit.colorBuffer buffer;
            for (int i = 0; i < 2; i++)
            {
                buffer = suit.getColor(ColorMap[i]);
                if (buffer.time > 0)
                {
                    _puppet.Colors[i] = buffer.color;
                }
            }
        }
        else
        {
            if (ColorMap.Length != 2)
            {
                ColorMap = new string[2];
            }

            _puppet.Colors = new Color[2];
        }
    }

    /// <summary>
    /// Order matters: the offset rotations are rebuilt before any posing, and camera frames are
    /// folded in before the eased offsets advance. Lerp uses deltaTime as its factor, so at 60 fps
    /// each offset closes about 1.7% of its remaining gap per frame.
    /// </summary>
    void InputUpdate()
    {
        Transform bHip = _puppet.Bone(Puppet.Limp.Hip);

        camera_rewind = Mathf.Clamp(camera_rewind, -1f, -0.01f);

        update_offrotation_map();
        updateCameraUnitOffset();
        applied_Rotation_offset = Quaternion.Lerp(applied_Rotation_offset, offset_Rotation, Time.deltaTime);

        applied_Position_offset = Vector3.Lerp(applied_Position_offset, offset_Position, Time.deltaTime);

        PoseSkeleton();

        // newgrabrotations sets _unroll, so it runs once per grab; releasing the grab clears the
        // rotations once.
        if (GrabState)
        {
            if (!_unroll)
                newgrabrotations();
        }
        else
        {
            if (_unroll)
                clearRotations();
        }

        // Both rotations blended into applied_Rotation_offset are yaw-only, so premultiplying
        // turns the whole body about world up.
        bHip.rotation = applied_Rotation_offset * bHip.rotation;

        // The hip is shifted so the pinned point returns to its stored position, keeping it
        // planted. The lowest point takes over once the cooldown expires, and its stored height is
        // zeroed, so on later frames that point is pulled to ground level.
        if (Monkey)
        {
            monkeyChangeAge = Mathf.Clamp01(monkeyChangeAge - Time.deltaTime);
            Vector3 target = monkeyPosition - allMonkeyPoints[monkeybone].position;
            bHip.position += target;
            int lowsetbone = LowsetBone();
            if (monkeybone != lowsetbone && monkeyChangeAge <= 0f)
            {
                monkeybone = lowsetbone;
                monkeyPosition = allMonkeyPoints[monkeybone].position;
                target = monkeyPosition - allMonkeyPoints[monkeybone].position;
                monkeyPosition.y = 0;
                bHip.position += target;

                if (showStepChange)
                {
                    DrawSkeletonDebug(Color.green * 0.8f, 1f);
                    stepcooldown = 1f;
                }

                monkeyChangeAge = 0.05f;
            }
        }
        else
        {
            // Without pinning, the hip holds its last recorded position, and only rotations follow
            // the sensors.
            bHip.position = hipPosHistory.Last;
        }
        // Recorded before the position offset is added, so the history and the camera rewind stay
        // free of the correction and it does not compound frame after frame.
        hipPosHistory.Add(bHip.position);

        bHip.position += applied_Position_offset;

        // The damped position is tracked every frame, so enabling DampSmoothing does not jump; it
        // uses a 0.1 s smooth time and a speed cap of 1 unit per second.
        dampedPosition = Vector3.SmoothDamp(dampedPosition, bHip.position, ref dampedVelocity, 0.1f, 1f, Time.deltaTime);
        if (DampSmoothing)
        {
            bHip.position = dampedPosition;
        }
        else if(SpringSmoothing)
        {
            // The spring smooths only the horizontal axes; the height is restored from before the
            // spring.
            float height = bHip.position.y;
            bHip.position = hipSpring.MoveTowards(bHip.position);
            bHip.position = new Vector3(bHip.position.x, height, bHip.position.z);
        }

        // The step cue fades in 0.25 s and the camera cue in 1 s. The colour runs from red toward
        // yellow, reaching full yellow once camrcooldown is at or above 0.75, then toward green by
        // stepcooldown, and is clear when the mesh is hidden.
        stepcooldown = Mathf.Clamp01(stepcooldown - Time.deltaTime * 4);
        camrcooldown = Mathf.Clamp01(camrcooldown - Time.deltaTime);
        if (skin)
            skin.material.color = showSkeletonMesh ? Color.Lerp(Color.Lerp(Color.red, Color.yellow, camrcooldown * 1.33f), Color.green, stepcooldown ) : Color.clear;

        Debug.DrawLine(bHip.position, bHip.position + offset_Rotation * Vector3.forward, Color.white, 0.1f);
    }

    void Update()
    {
        // Camera units are set up before the suit check, so they exist whenever posing starts.
        if (!cameraIsSetup)
            SetupCameraUnits();
        if( suit == null)
        {
            Debug.LogWarning("this sucks not to have a suit");
            return;
        }

        if (suit.rotations.Count > 0)
        {
            InputUpdate();
        }

        getColors();

        if (flipcameras != camerasisflipped)
        {
            FlipCameraNames();
            camerasisflipped = flipcameras;
        }

        _puppet.SnapControl_NofeedSlide(feetsnap, feetangle);
    }

    [ContextMenu("PoseAndFaceTarget")]
    public void PoseAndFaceTarget(Vector3 target, bool face = true)
    {
        Transform bHip = Bone(Puppet.Limp.Hip);
        PoseSkeleton();

        // Moving the hip to the origin, at its current height, measures the target direction from
        // the world centre.
        if(face)
            bHip.position = new Vector3(0, bHip.position.y, 0);

        Vector3 spiralForward = (target - bHip.position);
        spiralForward.y = 0;

        Vector3 refDir = defineForward();

        Vector3 spiraldir = Quaternion.AngleAxis(-90, Vector3.up) * spiralForward;
        float spiralangle = Vector3.Angle(spiralForward, refDir) * Mathf.Sign(Vector3.Dot(refDir, spiraldir));

        Debug.DrawRay(Vector3.zero, spiraldir, Color.cyan, 2f);
        Heading = spiralangle;
    }

    [ContextMenu("FaceZ")]
    public void faceZaxis()
    {
        Vector3 lookdir = Bone(Puppet.Limp.Head).forward;
        lookdir.y = 0;

        // The sign comes from a dot product with left, so a head turned toward +X gives a negative
        // angle that turns it back toward +Z, and the reverse for a head turned toward -X.
        float angle = Vector3.Angle(Vector3.forward, lookdir) * Mathf.Sign(Vector3.Dot(lookdir, Vector3.left));
        Heading += angle;
    }

    void Start()
    {
        storeTpose();
        Transform leftFoot = _puppet.Bone(Puppet.Limp.LeftFoot);
        footplanar = leftFoot.InverseTransformVector(Vector3.down);
    }

    /// <summary>
    /// Compares how far each vector tilts from straight down; for down and any horizontal vector
    /// the result is 90, in either argument order.
    /// </summary>
    float verticalDiff(Vector3 vec1, Vector3 vec2)
    {
        float angla = Vector3.Angle(Vector3.down, vec1);
        float anglb = Vector3.Angle(Vector3.down, vec2);
        return Mathf.Abs(angla - anglb);
    }

    /// <summary>
    /// Replaced in Start by world down expressed in the left foot's local frame, then used as the
    /// foot axis for the mixamorig unroll.
    /// </summary>
    Vector3 footplanar = Vector3.back;

    #region UnrollRotations

    void DrawAxisOnTransform(Transform trans, Color color, float duration)
    {
        Debug.DrawLine(trans.position, trans.position + trans.forward * 0.1f, color, duration);
        Debug.DrawLine(trans.position, trans.position + trans.up * 0.05f, color, duration);
    }

    void DrawAxis(Vector3 pos, Quaternion rot, Color color, float duration)
    {
        Debug.DrawLine(pos, pos + rot * Vector3.forward * 0.2f, color, duration);
        Debug.DrawLine(pos, pos + rot * Vector3.up * 0.15f, color, duration);
        Debug.DrawLine(pos, pos + rot * Vector3.left * 0.1f, color, duration);
    }

    void AlignToBodyTo(Transform Body, Transform Align, Transform Target)
    {
        AlignToBodyTo(Body, Align, Target.position, Target.rotation);
    }

    /// <summary>
    /// Rotates Body so Align takes the target rotation, then translates by the remaining gap. The
    /// translation reads Align.position after the rotation, so Align ends exactly on the target. If
    /// Align is not under Body, the method only logs.
    /// </summary>
    void AlignToBodyTo(Transform Body, Transform Align, Vector3 t_position, Quaternion t_rotation)
    {
        if (Align.IsChildOf(Body))
        {
            //The most obvious and beautiful thing
            Quaternion toApply = t_rotation * Quaternion.Inverse(Align.rotation);
            Body.rotation = toApply * Body.rotation;
            Body.position += t_position - Align.position;
        }
        else
        {
            Debug.Log("align-tranform not a child of body.");
            Debug.Log(Body.name + " : " + Align.name);
        }
    }

    /// <summary>
    /// Measures height in this object's local space; null entries are skipped and ties keep the
    /// earlier index. If nothing is below 10000, the result is 0.
    /// </summary>
    int LowsetBone()
    {
        float lowest = 10000f;
        int lowestBone = 0;
        for (int i = 0; i < allMonkeyPoints.Length; i++)
        {
            if (allMonkeyPoints[i] != null)
            {
                float y = transform.InverseTransformPoint(allMonkeyPoints[i].position).y;
                if (y < lowest)
                {
                    lowest = y;
                    lowestBone = i;
                }
            }
        }
        return lowestBone;
    }

    /// <summary>
    /// The first Euler offset is applied in the parent frame and the second in the sensor's local
    /// frame.
    /// </summary>
    Quaternion XboneToZbone(Quaternion rot)
    {
        return Quaternion.Euler(specialLocalRotation) * rot * Quaternion.Euler(specialRotationAfter);
    }

    public int SpineMode = 0;

    public bool mixamorig = false;

    bool[] _unrollmask;

    /// <summary>
    /// Rebuilt from scratch on every call, which is each frame from InputUpdate. Nine bones are
    /// marked for unrolling. Each offset is a spine-mode rotation times that bone's unroll
    /// rotation, so _unrollRotations needs an entry per bone. SpineMode 0 adds Euler(-90, 90, 0) to
    /// the five spine bones, and other modes add nothing.
    /// </summary>
    void update_offrotation_map()
    {
        //update offrotations
        _offrotations = new Quaternion[_puppet.Bones.Length];

        _unrollmask = new bool[_puppet.Bones.Length];
        _unrollmask[(int)Puppet.Limp.LeftFoot] = true;
        _unrollmask[(int)Puppet.Limp.RightFoot] = true;
        _unrollmask[(int)Puppet.Limp.Hip] = true;
        _unrollmask[(int)Puppet.Limp.Chest] = true;
        _unrollmask[(int)Puppet.Limp.Head] = true;
        _unrollmask[(int)Puppet.Limp.LeftThigh] = true;
        _unrollmask[(int)Puppet.Limp.RightThigh] = true;
        _unrollmask[(int)Puppet.Limp.LeftShin] = true;
        _unrollmask[(int)Puppet.Limp.RightShin] = true;

        for (int i = 0; i < _offrotations.Length; i++)
        {
            Quaternion rot = Quaternion.identity;

            switch ((Puppet.Limp)i)
            {
                case Puppet.Limp.Hip:
                case Puppet.Limp.Stomach:
                case Puppet.Limp.Chest:
                case Puppet.Limp.Neck:
                case Puppet.Limp.Head:
                    if (SpineMode == 0)
                    {
                        rot *= Quaternion.Euler(-90, 90, 0);
                    }
                    else if (SpineMode == 1)
                    {
                        rot *= Quaternion.Euler(0, 0, 0);
                    }
                    break;
                case Puppet.Limp.LeftThigh:
                case Puppet.Limp.LeftShin:
                    if (mixamorig)
                    {
                        rot *= Quaternion.Euler(0, 0, 0);
                        break;
                    }
                    break;

                default:
                    break;
            }
            _offrotations[i] = rot * _unrollRotations[i];
        }
    }

    /// <summary>
    /// Clears the unroll rotations, poses, then for each marked bone finds the turn that points its
    /// reference axis exp straight down. The turn is stored as Inverse(p) * master, so the pose
    /// times the unroll equals master. A bone whose axis already points down gets identity. The
    /// final rebuild makes the next pose use the new values.
    /// </summary>
    public void newgrabrotations()
    {
        _unroll = true;
        _unrollRotations = new Quaternion[_puppet.Bones.Length];
        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            _unrollRotations[i] = Quaternion.identity;
        }

        update_offrotation_map();
        PoseSkeleton();

        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            if (_puppet.Bones[i] != null && _unrollmask[i])
            {
                Vector3 exp = Vector3.forward;

                if (mixamorig)
                {
                    if (i == 15 || i == 19) //feet
                    {
                        exp = footplanar;
                    }
                    else if (i >= 13 && i < 21) //legs
                    {
                        exp = Vector3.up;
                    }
                    else if (i >= 0 && i <= 4) //hips spine and chest
                    {
                        exp = Vector3.down;
                    }
                }
                else
                {
                    if (i == 15 || i == 19) //feet
                    {
                        exp = Vector3.down;
                    }
                    if (i >= 0 && i <= 4) //hips spine and chest
                    {
                        exp = Vector3.back;
                    }
                }

                Quaternion p_rotation = _puppet.Bones[i].rotation;

                Vector3 f = p_rotation * exp;
                Vector3 t = Vector3.down;
                Vector3 c = Vector3.Cross(f, t);
                Quaternion master = Quaternion.AngleAxis(Vector3.Angle(f, t), c) * p_rotation;

                Vector3 p_position = _puppet.Bones[i].position;
                Debug.DrawLine(p_position, p_position + f, Color.cyan, 10);
                Debug.DrawLine(p_position, p_position + c, Color.red, 10);
                _unrollRotations[i] = Quaternion.Inverse(p_rotation) * master;
            }
        }

        update_offrotation_map();
    }

    /// <summary>
    /// Returns a rotation whose forward is the input's up and whose up is the input's forward.
    /// </summary>
    Quaternion swapZY(Quaternion rot)
    {
        return Quaternion.LookRotation(rot * Vector3.up, rot * Vector3.forward);
    }

    /// <summary>
    /// Returns a rotation whose forward is the input's down and whose up is the input's right.
    /// </summary>
    Quaternion SpineRotate(Quaternion rot)
    {
        return Quaternion.LookRotation(rot * Vector3.down, rot * Vector3.right);
    }

    /// <summary>
    /// Returns a rotation whose forward is the input's down and whose up is the input's forward.
    /// </summary>
    Quaternion Armtwist(Quaternion rot)
    {
        return Quaternion.LookRotation(rot * Vector3.down, rot * Vector3.forward);
    }
    #endregion UnrollRotations

    /// <summary>
    /// Looks up each bone's rotation by its SensorMap entry, so the map needs one entry per bone.
    /// It applies SpaceRoll and the two inspector offsets. With mixamorig, it remaps axes by index
    /// range and adds extra offsets at indices 0, 2 and 5.
    /// </summary>
    Quaternion[] getMappedRotations(float time = 0f)
    {
        Quaternion[] ret = new Quaternion[_puppet.Bones.Length];
        bool[] mask = new bool[_puppet.Bones.Length];
        for (int i = 0; i < ret.Length; i++)
        {
            if (UseRoationSamples > 1)
            {
                mask[i] = suit.TryGetRotation(SensorMap[i], out ret[i], UseRoationSamples);
            }
            else
            {
                mask[i] = suit.TryGetRotation(SensorMap[i], time, out ret[i]);
            }

            ret[i] = Quaternion.Euler(SpaceRoll) * XboneToZbone(ret[i]);

            //space of sensors and roll correction
            if (mixamorig)
            {
                if (i >= 0 && i <= 4) //hips spine and chest
                {
                    ret[i] = SpineRotate(ret[i]);
                }
                else if (i >= 5 && i <= 12) //arms
                {
                    ret[i] = Armtwist(ret[i]);
                }
                else
                {
                    ret[i] = swapZY(ret[i]);
                }

                if (i == 0)
                {
                    ret[i] = ret[i] * Quaternion.Euler(hipRotation);
                }
                else if (i == 2)
                {
                    ret[i] = ret[i] * Quaternion.Euler(chestRotation);
                }
                else if (i == 5)
                {
                    ret[i] = ret[i] * Quaternion.Euler(shoulderRotation);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// The getter returns yaw in degrees from 0 to 360. The setter replaces the whole offset with
    /// pure yaw, and InputUpdate then eases it back toward the camera-derived offset_Rotation.
    /// </summary>
    public float Heading
    {
        get { return applied_Rotation_offset.eulerAngles.y; }
        set { applied_Rotation_offset.eulerAngles = new Vector3(0, value, 0); }
    }

    JalvorixSuit.positionBuffer positionOffset;
    JalvorixSuit.positionBuffer rotationOffset;

    public bool showCameraUpdates = false;

    private bool _showSkeleton = false;
    /// <summary>
    /// The setter also toggles the skinned renderer; InputUpdate paints it clear while this is
    /// false.
    /// </summary>
    public bool showSkeletonMesh
    {
        get
        {
            return _showSkeleton;
        }
        set
        {
            if (skin)
            {
                skin.enabled = value;
            }
            _showSkeleton = value;
        }
    }
    public float feetsnap, feetangle;

    public Vector3 specialLocalRotation;
    public Vector3 specialRotationAfter;
    public Vector3 hipRotation;
    public Vector3 chestRotation;
    public Vector3 shoulderRotation;

    /// <summary>
    /// The result sums three cues: the feet's averaged right axis, the negated mean forward of hip,
    /// chest and head, and the left-minus-right arm direction turned 90 degrees about up. It is
    /// then flattened and normalized. The earlier up-based planar and arm values are replaced
    /// before use.
    /// </summary>
    public Vector3 defineForward()
    {
        Vector3 planar = (Bone(Puppet.Limp.LeftFoot).up + Bone(Puppet.Limp.RightFoot).up) / 2f;
        Vector3 a_planar = ((Bone(Puppet.Limp.Hip).forward + Bone(Puppet.Limp.Chest).forward + Bone(Puppet.Limp.Head).forward) / -3f);

        Vector3 larm = ((Bone(Puppet.Limp.LeftHand).up + Bone(Puppet.Limp.LeftLowerArm).up + Bone(Puppet.Limp.LeftUpperArm).up) / 3f);
        Vector3 rarm = ((Bone(Puppet.Limp.RightHand).up + Bone(Puppet.Limp.RightLowerArm).up + Bone(Puppet.Limp.RightUpperArm).up) / 3f);

        planar = (Bone(Puppet.Limp.LeftFoot).right + Bone(Puppet.Limp.RightFoot).right) / 2f;
        larm = (Bone(Puppet.Limp.LeftHand).position - Bone(Puppet.Limp.LeftUpperArm).position).normalized;
        rarm = (Bone(Puppet.Limp.RightHand).position - Bone(Puppet.Limp.RightUpperArm).position).normalized;

        Vector3 armside = (Quaternion.AngleAxis(90, Vector3.up) * (larm + rarm * -1) / 2f);

        Debug.DrawLine(Vector3.zero, planar, Color.red);
        Debug.DrawLine(Vector3.zero, a_planar, Color.yellow);
        Debug.DrawLine(Vector3.zero, larm, Color.magenta);
        Debug.DrawLine(Vector3.zero, rarm, Color.cyan);
        Debug.DrawLine(Vector3.zero, armside, Color.white);

        Vector3 result = planar + a_planar + armside;
        result.y = 0;
        return result.normalized;
    }

    /// <summary>
    /// Indexes bones by their Limp value; a bone missing from the rig comes back null.
    /// </summary>
    public Transform Bone(Puppet.Limp bone)
    {
        return _puppet.Bones[(int)bone];
    }

    bool cameraIsSetup = false;
    bool camerasisflipped = false;

    #region POSING

    Quaternion[] _offrotations;
    /// <summary>
    /// The hip's position dropped onto the y = 0 plane.
    /// </summary>
    Vector3 groundposition
    {
        get
        {
            Vector3 temp = Bone(Puppet.Limp.Hip).position;
            temp.y = 0;
            return temp;
        }
    }

    //calibrate a tpose automatically, IDK how it works on all cases other than mine.
    public void TposeCallib()
    {
        Debug.Log("tposecallib");
        _unrollRotations = new Quaternion[_puppet.Bones.Length];
        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            _unrollRotations[i] = Quaternion.identity;
        }

        update_offrotation_map();
        suit.resetAllVelocity();
        Vector3 p_pos = Bone(Puppet.Limp.Hip).localPosition;

        Heading = 0;
        PoseSkeleton();
        Vector3 measuredForward = defineForward();
        Debug.DrawLine(Vector3.zero, measuredForward * 3, Color.magenta, 3);
        float angle = Vector3.Angle(measuredForward, Vector3.forward) * Mathf.Sign(Vector3.Dot(measuredForward, Vector3.left));

        Bone(Puppet.Limp.Hip).Rotate(Vector3.up, angle);

        Debug.DrawLine(groundposition, groundposition + measuredForward, Color.red, 2f);

        for (int i = 0; i < _unrollRotations.Length - 1; i++)
        {
            //a zero rotation for the first hip bone is not the same as the top hip bone
            _unrollRotations[i] = Quaternion.Inverse(Bone((Puppet.Limp)i).rotation) * _tpose[i];
        }
        update_offrotation_map();

        Bone(Puppet.Limp.Hip).localPosition = p_pos;
    }

    Quaternion[] _tpose;

    /// <summary>
    /// Called from Start, before any sensor posing, so it records the rig's authored rotations for
    /// the first 20 bones.
    /// </summary>
    void storeTpose()
    {
        _tpose = new Quaternion[20];

        for (int i = 0; i < 20; i++)
        {
            if (Bone((Puppet.Limp)i) != null)
            {
                _tpose[i] = Bone((Puppet.Limp)i).rotation;
            }
        }
    }

    /// <summary>
    /// Bones with an empty SensorMap entry, or null bones, keep their rotation, and the last index
    /// is not posed. Stomach and Neck are then set halfway between their neighbours. The upper
    /// neighbour's rotation is saved and restored, because turning the middle bone would carry a
    /// child bone with it.
    /// </summary>
    void PoseSkeleton(float time = 0f)
    {
        //new and hopefully mapped rotations
        //Get unmasked
        Quaternion[] mapping = getMappedRotations(time);

        for (int i = 0; i < _puppet.Bones.Length - 1; i++)
        {
            if (_puppet.Bones[i] != null && SensorMap[i] != "")
            {
                _puppet.Bones[i].rotation = mapping[i] * _offrotations[i];
            }
        }

        if (_puppet.Bone(Puppet.Limp.Stomach))
        {
            Quaternion temprot = _puppet.Bone(Puppet.Limp.Chest).rotation;
            _puppet.Bone(Puppet.Limp.Stomach).rotation = Quaternion.Lerp(_puppet.Bone(Puppet.Limp.Hip).rotation, _puppet.Bone(Puppet.Limp.Chest).rotation, 0.5f);
            _puppet.Bone(Puppet.Limp.Chest).rotation = temprot;
        }

        if (_puppet.Bone(Puppet.Limp.Neck))
        {
            Quaternion temprot = _puppet.Bone(Puppet.Limp.Head).rotation;
            _puppet.Bone(Puppet.Limp.Neck).rotation = Quaternion.Lerp(_puppet.Bone(Puppet.Limp.Chest).rotation, _puppet.Bone(Puppet.Limp.Head).rotation, 0.5f);
            _puppet.Bone(Puppet.Limp.Head).rotation = temprot;
        }
    }

    /// <summary>
    /// Sets the same bones PoseSkeleton would pose back to their stored default rotations.
    /// </summary>
    void PoseSkeletonDefault()
    {
        for (int i = 0; i < _puppet.Bones.Length - 1; i++)
        {
            if (_puppet.Bones[i] != null && SensorMap[i] != "")
            {
                _puppet.Bones[i].rotation = _defaultRotations[i];
            }
        }
    }
    #endregion POSING

    #region DEBUG
    /// <summary>
    /// Draws a line from each bone to each of its children, and a 0.1 forward stub for leaf bones,
    /// lasting the given duration.
    /// </summary>
    void DrawSkeletonDebug(Color color, float duration)
    {
        foreach (Transform tr in _puppet.Bones)
        {
            if (tr != null)
            {
                if (tr.childCount > 0)
                {
                    for (int i = 0; i < tr.childCount; i++)
                    {
                        var go = tr.GetChild(i).transform;
                        Debug.DrawLine(tr.position, go.position, color, duration);
                    }
                }
                else
                {
                    Debug.DrawLine(tr.position, tr.position + tr.forward * 0.1f, color, duration);
                }
            }
        }
    }

    /// <summary>
    /// Collects bones first when none are known, so gizmos can draw in the editor before
    /// BeginPuppet has run.
    /// </summary>
    void DrawSkeletonGizmo()
    {
        if (_puppet.Bones == null || _puppet.Bones.Length == 0)
        {
            _puppet.CollectPuppet(this.transform);
        }

        foreach (Transform tr in _puppet.Bones)
        {
            if (tr != null)
            {
                Vector3 middle = tr.position;
                if (tr.childCount > 0)
                {
                    middle = tr.GetChild(0).position * 0.1f + middle * 0.9f;

                    for (int i = 0; i < tr.childCount; i++)
                    {
                        var go = tr.GetChild(i).transform;
                        Gizmos.DrawLine(tr.position, go.position);
                    }
                }
                else
                {
                    Gizmos.DrawLine(tr.position, tr.position + tr.forward * 0.1f);
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        DrawSkeletonGizmo();
    }

    #endregion DEBUG
}
