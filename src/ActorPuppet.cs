/*
 * Drives a puppet's bones each frame from per-bone received sensor rotations, then places the
 * skeleton root either by pinning the lowest bone to the floor or from ankle positions reported by
 * two aruco_camera children. Awake builds the puppet, caches its bones and their default local
 * rotations, and creates both cameras. Update reads receivedRotations and rotationtimes by bone
 * index, so both must hold an entry for every bone before play passes one second. Raising
 * GrabState captures one correction per bone, and lowering it resets them to identity. Every
 * received rotation is first mapped through WorldSpace, built from SpaceRoll.
 */
using UnityEngine;

public class ActorPuppet : MonoPuppet
{
    private float _imuPct;
    /// <summary>
    /// _imuPct scaled to a whole percentage rounded down but returned as a float, e.g. 0.456 gives
    /// 45; zero or negative gives 0.
    /// </summary>
    public float Pct
    {
        get
        {
            if (this._imuPct > 0f)
                return Mathf.FloorToInt(100f * this._imuPct);
            return 0.0f;
        }
    }

    public string SuitID = "";
    public float Height = 1.8f;
    public bool forcefloor = true;
    public string errorString = "";
    public bool _debug = false;
    public bool flipcameras = false;
    public bool slipBack = true;

    public bool UseCameras = true;

    private Vector3 hipVelocity = Vector3.zero;

    [Header("Monkey:: lowest limp is fixed!")]
    public float floorOffset = 0.1f;
    /// <summary>
    /// When true, Update keeps the lowest bone at its stored rootPosition by moving the hip against
    /// that bone's drift.
    /// </summary>
    public bool Monkey = true;
    /// <summary>
    /// Seconds within which both a camera's ankle fix and the matching shin rotation must be fresh
    /// for that side to count.
    /// </summary>
    public float cameravalidtime = 0.33f;
    /// <summary>
    /// Damped toward 1 while both cameras are valid and toward 0 otherwise.
    /// </summary>
    private float cameraWeight = 1f;
    public float SmoothFactor = 30f;
    public float scaleMagicNumber = 1280f;
    public float correctionSpeed = 1f;
    protected	Transform[] _bones;
    public string[] SensorMap;
    public string[] ColorMap;
    protected Quaternion[] _defaultRotations;
    protected Quaternion[] receivedRotationHistories;
    /// <summary>
    /// Latest sensor rotation per bone index; rotationtimes holds the Time.time each one arrived.
    /// </summary>
    protected Quaternion[] receivedRotations;
    protected float[] rotationtimes;

    public Vector3 SpaceRoll = new Vector3(-90.0f, 0.0f, 0.0f);

    /// <summary>
    /// Per-bone correction multiplied onto received rotations; identity until grabRotations runs.
    /// </summary>
    protected Quaternion[] _unrollRotations;
    protected bool _unroll = false;

    [Header("Grabstate - Callibrations Tpose")]
    public bool GrabState;
    [Header("(Legacy)")]
    public bool showAxis;

    public aruco_camera absCameraLeft;
    public aruco_camera absCameraRight;
    /// <summary>
    /// Index of the bone acting as floor anchor; -1 before the first frame, so any bone found then
    /// counts as a change of anchor.
    /// </summary>
    protected int rootMonkey;
    /// <summary>
    /// Anchor position in this transform's local space.
    /// </summary>
    protected Vector3 rootPosition;
    public float monkeyslide = 0f;

    private float cameraVelocity;

    public bool Labels;
    public bool useFixedUpdate;
    private float time;

    [Header("Correct orientation from Camera")]
    public bool correctOrientation;

    protected virtual void BeginPuppet()
    {
        this._puppet = Mocap_ActorSticks.CreatePuppet(this.transform, this.Height);
        this._puppet.Master = true;
        Debug.Log("New puppet created");
    }

    private void Awake()
    {
        // BeginPuppet must run first, since UpdateStrings reads _puppet.Bones and clearRotations
        // sizes its array from them.
        this.BeginPuppet();
        this.UpdateStrings();

        _defaultRotations = new Quaternion[20];
        // Fixed at 20 entries, so _bones must have at least 20 elements.
        for (int index = 0; index < 20; ++index)
        {
            if (this._bones[index] != null)
                this._defaultRotations[index] = this._bones[index].localRotation;
        }

        // Overrides any inspector value of the X roll.
        SpaceRoll.x = -90.0f;

        rootMonkey = -1;
        GameObject go = new GameObject("Left_Camera");
        absCameraLeft = go.AddComponent<aruco_camera>();
        go.transform.parent = this.transform;
        absCameraLeft.flipped = true;
        GameObject go1 = new GameObject("Right_Camera");
        absCameraRight = go1.AddComponent<aruco_camera>();
        go1.transform.parent = this.transform;
    }

    protected void UpdateStrings()
    {
        this._bones = this._puppet.Bones;
        this._puppet.Master = true;
        clearRotations();
    }

    public void testCameras()
    {
        // Both cameras must have reported within 0.3 s; if the left-to-right vector lies along the
        // left camera's up and against the right camera's up, flipcameras is toggled.
        if(absCameraLeft.age < 0.3f && absCameraRight.age < 0.3f)
        {
            Vector3 direction = absCameraRight.transform.position - absCameraLeft.transform.position;
            Debug.DrawRay(absCameraLeft.transform.position, direction.normalized, Color.yellow);
            Vector3 leftUp = absCameraLeft.transform.up;
            Vector3 rightUp = absCameraRight.transform.up;
            float rightDot = Vector3.Dot(direction, leftUp);
            float leftDot = Vector3.Dot(direction, rightUp);
            if(rightDot > 0 && leftDot < 0)
            {
                Debug.Log("Cameras flipped on " + name);
                flipcameras = !flipcameras;
            }
        }
    }

    public void grabRotations()
    {
        // For each bone, finds a local correction that turns its reference axis straight down in
        // its current pose. With w the world rotation, the stored value is inverse(w) * R * w, so
        // Update's w * correction equals R * w and the axis points down at capture. If the axis
        // already points down, R is identity and so is the correction.
        _unroll = true;
        _unrollRotations = new Quaternion[_bones.Length];
        Quaternion myRot = WorldSpace();
        Quaternion cameraRot = Quaternion.identity;
        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            Vector3 direction = Vector3.forward;
            if (i == (int)Puppet.Limp.LeftFoot || i == (int)Puppet.Limp.RightFoot)
            {
                direction = Vector3.down;
            }
            // Tested after the feet, so indices 0 to 4 always use back even if a foot index falls
            // in that range.
            if (i >= 0 && i <= 4)
            {
                direction = Vector3.back;
            }

            //Four step process: rotate myrot space, apply measurement rot, apply change rot, reverse change
            Quaternion wRotation = myRot * receivedRotations[i] * cameraRot;
            Vector3 dVirtually = wRotation * direction;
            Vector3 aim = Vector3.down;
            Vector3 cross = Vector3.Cross(dVirtually, aim);
            Quaternion change = Quaternion.AngleAxis(Vector3.Angle(dVirtually, aim), cross) * wRotation;

            _unrollRotations[i] = Quaternion.Inverse(wRotation) * change;
        }
        // Flip check runs at capture time, while the actor is assumed to hold the calibration
        // pose.
        testCameras();
    }

    public void clearRotations()
    {
        _unroll = false;
        // Sized from _bones, so _bones must be set before this runs.
        _unrollRotations = new Quaternion[_bones.Length];
        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            _unrollRotations[i] = Quaternion.identity;
        }
    }

    /// <summary>
    /// Packs three vectors per bone: position, forward, up; null bones leave zero vectors.
    /// </summary>
    Vector3[] ActorToVectors() {
        Vector3[] v = new Vector3[_bones.Length*3];
        for (int i = 0; i < _bones.Length; i++)
        {
            if (_bones[i] != null)
            {
                v [3 * i] = _bones [i].position;
                v [3 * i + 1] = _bones [i].forward;
                v [3 * i + 2] = _bones [i].up;
            }
        }
        return v;
    }

    void ActorFromVectors(Vector3[] Vectors) {
        // Input must carry exactly three vectors per bone, or nothing is applied.
        if (Vectors.Length != _bones.Length * 3) {
            Debug.Log ("data missmatch");
            return;
        }
        for (int i = 0; i < _bones.Length;i++)
        {
            if (_bones[i] != null)
            {
                _bones[i].position = Vectors [3 * i]; 
                _bones[i].rotation = Quaternion.LookRotation (Vectors [3 * i + 1], Vectors [3 * i + 2]);
            }
        } 
    }

    int rotationmap(string str)
    {
        for (int i = 0; i < SensorMap.Length; i++)
        {
            int n;
            bool isNumeric = int.TryParse(SensorMap[i], out n);
            if (isNumeric && str == n.ToString())
            {
                return i;    
            }
        }

        return -1;
    }

    public Quaternion WorldSpace()
    {
        return Quaternion.Euler(SpaceRoll);
    }

    private Quaternion XboneToZbone(Quaternion rot){
        // The new forward is the old right axis and the new up is the old back axis.
        return Quaternion.LookRotation(rot * Vector3.right, rot * Vector3.back);
    }

    void FixedUpdate()
    {
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        Debug.Log("This actor is broken, use physactor!");
        

        Quaternion mySpace = WorldSpace();

        
        // Nothing is posed during the first second of play.
        if (Time.time < 1.0f)
        {
            return;
        }

        // The last bone is never posed by this loop.
        for (int i = 0; i < _bones.Length-1; ++i)
        {
            if (_bones[i] != null)
            {
                // Readings older than 0.8 s are not applied; with slipBack the bone instead eases
                // its local rotation toward its Awake pose.
                if (Time.time - rotationtimes[i] < 0.8f)
                {
                    Quaternion rRot = mySpace*receivedRotations[i];

                    switch (i)
                    {
                        case ((int)Puppet.Limp.LeftHand):
                            rRot = rRot * Quaternion.AngleAxis(-90f, Vector3.up);
                            break;
                        case ((int)Puppet.Limp.RightHand):
                            rRot = rRot * Quaternion.AngleAxis(90f, Vector3.up);
                            break;
                        case ((int)Puppet.Limp.Hip):
                        case ((int)Puppet.Limp.Stomach):
                        case ((int)Puppet.Limp.Chest):
                        case ((int)Puppet.Limp.Neck):
                        case ((int)Puppet.Limp.Head):
                        case ((int)Puppet.Limp.LeftThigh):
                        case ((int)Puppet.Limp.LeftFoot):
                        case ((int)Puppet.Limp.RightThigh):
                        case ((int)Puppet.Limp.RightFoot):
                            rRot = rRot * _unrollRotations[i];
                            break;

                    }

                    
                    switch (i)
                    {
                        // Toes keep their own forward but take their up from the bone at the
                        // previous index, which must already be posed.
                        case ((int)Puppet.Limp.LeftToe):
                        case ((int)Puppet.Limp.RightToe):
                            rRot = Quaternion.LookRotation(rRot * Vector3.forward, _bones[i - 1].rotation * Vector3.up);
                            break;
                        case ((int)Puppet.Limp.LeftFoot):
                            break;
                    }
                    

                    if (SmoothFactor > 0 && Time.time > 1f)
                    {
                        Vector3 targetEuler = rRot.eulerAngles;
                        Vector3 boneEuler = _bones[i].rotation.eulerAngles;
                        float newEular = targetEuler.y;
                        float ydistance = Mathf.Abs(targetEuler.y - boneEuler.y);
                        if (ydistance < 5f)
                        {
                            float interpolator = Mathf.InverseLerp(1f,5f,ydistance);
                            newEular = Mathf.LerpAngle(boneEuler.y, targetEuler.y, Time.deltaTime * interpolator * SmoothFactor);
                        }

                        Quaternion easedRotation = Quaternion.Euler(new Vector3(targetEuler.x,newEular,targetEuler.z));

                        // Quaternion.Lerp clamps its factor, so SmoothFactor * deltaTime of 1 or
                        // more snaps to the eased target.
                        _bones[i].rotation = Quaternion.Lerp(_bones[i].rotation, easedRotation, SmoothFactor * Time.deltaTime);
                    }
                    else
                    {
                        _bones[i].rotation = rRot;
                    }
                }
                else if (slipBack)
                {
                    _bones[i].localRotation = Quaternion.Lerp(_bones[i].localRotation, _defaultRotations[i], Time.deltaTime);
                }
            }
        }

        // Finds the lowest bone in local space; bones at or above 100 units are never chosen, and
        // if none qualifies the anchor stays unchanged.
        float iLow = 100f;
        int jLow = rootMonkey;
        for (int j = 0; j < _bones.Length; j++) {
            if (_bones [j] != null) {
                Vector3 localPos = this.transform.InverseTransformPoint(_bones [j].position);
                float boneLowY = localPos.y;
                // A foot takes its toe's height when lower, and since the toe only ties it, the
                // foot wins; the toe must sit at the next index.
                if(j == (int)Puppet.Limp.RightFoot || j == (int)Puppet.Limp.LeftFoot)
                {
                    // Check toes too
                    localPos = this.transform.InverseTransformPoint(_bones [j+1].position);
                    if(localPos.y < boneLowY)
                        boneLowY = localPos.y;
                }

                if (boneLowY < iLow) {
                    iLow = boneLowY;
                    jLow = j;
                }
            }
        }
        bool monkeyMoved = (jLow != rootMonkey);

        absCameraLeft.DrawCone();
        absCameraRight.DrawCone();

        int cams = 0;

        if (UseCameras)
        {
            Transform rootTransform = _bones[0];
            Vector3 cameraPosition = Vector3.zero;
            float kneePressure = 0f;
            Vector3 leftHip = Vector3.zero;
            Vector3 rightHip = Vector3.zero;

            // A side counts only when its camera and its shin reading, at foot index minus one,
            // are both fresh; the hip estimate is the camera ankle plus the current foot-to-hip
            // offset.
            if (absCameraLeft.age < cameravalidtime && Time.time - rotationtimes[(int)Puppet.Limp.LeftFoot - 1] < cameravalidtime)
            {
                Vector3 leftLink = rootTransform.position - _bones[(int)Puppet.Limp.LeftFoot].position;
                Vector3 leftAnkle = absCameraLeft.getAnkle(new Vector3(0f,0f,0.35f),22.5f);
                if (forcefloor)
                {
                    leftAnkle.y = floorOffset;
                }

                Debug.DrawLine(leftAnkle, absCameraLeft.transform.position, Color.red, 0.02f);
                leftHip = leftAnkle + leftLink;

                cameraPosition += leftHip;
                float temppressure = 0f;
                Inertial.Kneamera(mySpace * receivedRotations[(int)Puppet.Limp.LeftFoot - 1], absCameraLeft.transform, 22.5f, ref temppressure);
                kneePressure += temppressure;

                cams++;
                // With the anchor unchanged and on this foot, rootPosition eases toward the camera
                // ankle at 30 * deltaTime per frame.
                if(!monkeyMoved && jLow == (int)Puppet.Limp.LeftFoot)
                {
                    rootPosition = Vector3.Lerp(rootPosition, this.transform.InverseTransformPoint(leftAnkle), Time.deltaTime*30f);
                }
            }
            if (absCameraRight.age < cameravalidtime && Time.time - rotationtimes[(int)Puppet.Limp.RightFoot - 1] < cameravalidtime)
            {
                Vector3 rightLink = rootTransform.position - _bones[(int)Puppet.Limp.RightFoot].position;
                Vector3 rightAnkle =  absCameraRight.getAnkle(new Vector3(0f,0f,0.35f),22.5f);
                if (forcefloor)
                {
                    rightAnkle.y = floorOffset;
                }

                Debug.DrawLine(rightAnkle, absCameraRight.transform.position, Color.red, 0.02f);
                rightHip = rightAnkle + rightLink;

                cameraPosition += rightHip;
                float temppressure = 0f;
                Inertial.Kneamera(mySpace * receivedRotations[(int)Puppet.Limp.RightFoot - 1], absCameraRight.transform, 22.5f, ref temppressure);
                kneePressure += temppressure;

                cams++;
                if(!monkeyMoved && jLow == (int)Puppet.Limp.RightFoot)
                {
                    rootPosition = Vector3.Lerp(rootPosition, this.transform.InverseTransformPoint(rightAnkle), Time.deltaTime*30f);
                }
            }
            // Two valid sides are averaged; one side is used as is, but cameraWeight still decays.
            if (cams == 2)
            {
                cameraWeight = Mathf.SmoothDamp(cameraWeight, 1.0f, ref cameraVelocity, Time.deltaTime);
                cameraPosition /= 2f;
                kneePressure /= 2f;
            }
            else
            {
                cameraWeight = Mathf.SmoothDamp(cameraWeight, 0.0f, ref cameraVelocity, Time.deltaTime);
            }

            if (cams > 0)
            {
                Debug.DrawLine(_bones[0].position, cameraPosition, Color.blue);
                if (correctOrientation)
                {
                    // Clamp01 keeps each frame's yaw correction between 0 and 1 degree, so
                    // SpaceRoll.y only grows.
                    SpaceRoll.y += Mathf.Clamp01(kneePressure*Time.deltaTime*correctionSpeed);
                }
            }
        }
        // Anchor logic runs when Monkey is set or no camera was valid.
        if (Monkey || cams == 0)
        {
            // A new anchor's current position becomes rootPosition, so the switch causes no jump.
            if (jLow != rootMonkey)
            {
                rootPosition = this.transform.InverseTransformPoint(_bones [jLow].position);
            }
            float lift = floorOffset;
            // Tested against the previous anchor, before rootMonkey is updated below.
            if(rootMonkey == (int)Puppet.Limp.LeftToe || rootMonkey == (int)Puppet.Limp.RightToe)
            {
                lift = floorOffset/10f;
            }
            if(forcefloor)
            {
                // Raised to at least lift, then eased back down toward it.
                rootPosition.y = Mathf.Max(lift,rootPosition.y);
                rootPosition.y = Mathf.Lerp(rootPosition.y,lift,Time.deltaTime);
            }
            // With cameras off, the anchor drifts horizontally back to the origin with time
            // constant monkeyslide.
            if(!UseCameras && monkeyslide > 0f)
            {
                rootPosition.z = Mathf.Lerp(rootPosition.z,0,Time.deltaTime/monkeyslide);
                rootPosition.x = Mathf.Lerp(rootPosition.x,0,Time.deltaTime/monkeyslide);
            }
            rootMonkey = jLow;
            // How far the anchor has moved from its pinned spot; the hip is damped the opposite
            // way over 0.1 s.
            Vector3 cameraCopePosition = this.transform.InverseTransformPoint(_bones [rootMonkey].position) - rootPosition;

            if(Monkey)
            {
                Vector3 rV = _bones[0].position - this.transform.TransformVector(cameraCopePosition);
                _bones [0].position = Vector3.SmoothDamp (_bones [0].position, rV, ref hipVelocity, 0.1f);
                Debug.DrawLine(rV,_bones[0].position,Color.magenta);
            }
        }
        else
        {
            //handle camera
            rootPosition = this.transform.InverseTransformDirection(_bones [jLow].position);
            rootPosition.y = Mathf.Max(0f,rootPosition.y);
            Debug.DrawRay(rootPosition,Vector3.up*0.5f,Color.cyan);
        }

        if (GrabState)
        {
            if (!_unroll)
                grabRotations();
        }
        else
        {
            if (_unroll)
                clearRotations();
        }
        // The puppet updates after bones are posed; only a master snaps its controls.
        this._puppet.Update();
        if (this._debug)
            this._puppet.lineUp(this.showAxis);
        if (this._puppet.Master)
            this._puppet.SnapControl();

    }
    Vector3 lowPointOfBox(Transform bone){
        return bone.position;
    }

    /* this is just for debug labels */
    void OnGUI()
    {

        if (Time.time < 1.0f)
        {
            return;
        }
        if (Labels || this._debug)
        {
            // Labels fade from dim green to red as a bone's last reading ages from 0 to 1 s;
            // screen y is flipped because GUI coordinates start at the top.
            for (int i = 0; i < 20; i++) {
                if (_bones [i] != null) {
                    Vector3 position = _bones [i].position;
                    if (_bones [i].childCount == 1) {
                        position = (position + _bones [i].GetChild (0).position) / 2f;
                    }
                    if(Camera.main != null)
                    {
                        Vector2 v = Camera.main.WorldToScreenPoint(position);
                        float amount = Mathf.Clamp01(Time.time-rotationtimes[i]);

                        GUI.color = Color.Lerp(Color.green*0.4f,Color.red,amount);
                        GUI.Label (new Rect(v.x - 10, Screen.height - v.y - 10, 100, 30), SensorMap[i]);
                    }
                }

            }
        }
    }
}
