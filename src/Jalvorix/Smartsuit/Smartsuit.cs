/*
 * Receives streamed suit frames, tracks whether the suit is still alive, and wraps every command
 * the suit accepts as a request passed to `CommandSender.I`. Each frame goes through
 * `OnFrameReceived`: it stores the frame in `CurrentState` and resets the `TTL` countdown that
 * `LateUpdate` runs down. On the first frame, or after a silence, it starts `InitializeLiveActor`
 * to query the hub version, IDs, body model and sensor IDs. It then hands the frame to the
 * subclass hooks and subscribers in a fixed order. Responses arrive through callbacks, and the
 * response callbacks cache results in `SuitIds`, `suitInfo`, `geoInfo` and `dimensions`.
 */
using System;
using System.Collections;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Performance = Studio.Scripts.Definitions.Performance.Performance;

namespace Jalvorix.Smartsuit {
    /// <summary>
    /// Base for suit-driven components: subclasses implement `OnSmartsuitData` and may override the
    /// before/after hooks, while frame delivery itself is sealed here.
    /// </summary>
    public abstract class Smartsuit : SensorReceiver, ISmartsuit
    {
        /// <summary>
        /// A hub is treated as supporting the WiFi API only when its reported major version equals
        /// this value exactly; any other major disables the guarded setters.
        /// </summary>
        private const int SUPPORTED_WIFI_API_MAJOR = 2;

        /// <summary>
        /// Sensor addresses (branch * 32 + link) of the pelvis and shoulder sensors: branch roots
        /// 0 and 128 and spine 160, 161 for the pelvis; chest, shoulder and upper arm for each side.
        /// </summary>
        public enum SmartsuitSensorAddr : byte
        {
            pelvis = 0, pelvis_ = 160, pelvis2 = 128, pelvis2_ = 161,
            l_sh1 = 32, l_sh_ = 33, l_sh2_ = 34,
            r_sh1 = 96, r_sh_ = 97, r_sh2_ = 98
        }

        /// <summary>
        /// Holds the most recent frame; `OnFrameReceived` overwrites it before any hook runs, so
        /// hooks may read either it or the `ref` argument.
        /// </summary>
        public Frame CurrentState;
        /// <summary>
        /// Tracks the progress of the four requests made by `InitializeLiveActor`; each flag pair
        /// moves from initializing to a success or failure result as its callback fires.
        /// </summary>
        public InitializingState initializationState;

        [SerializeField]
        private SmartsuitSensorsInfo suitInfo;

        /// <summary>
        /// Starts true so the first frame triggers initialization; `Initialize` sets it again to
        /// force a new handshake, and `SmartsuitWillInitialize` clears it.
        /// </summary>
        private bool firstTime = true;

        protected abstract void OnSmartsuitData(ref Frame hub);

        public delegate void OnCommandSent();
        public event OnCommandSent OnResetCommandSent;

        public delegate void OnFrameAppliedDel(ref Frame hub);
        public event OnFrameAppliedDel OnNewFrame;

        /// <summary>
        /// True while `TTL` is still positive, meaning a frame arrived within roughly the last two
        /// seconds.
        /// </summary>
        public virtual bool CanSendCommand() {
            return TTL > 0;
        }

        public delegate void ActorEvent();
        public event ActorEvent OnSetBodyModel;
        public event ActorEvent OnAfterSetBodyModel;


        public Body dimensions { get; private set; }

        public bool IsUnicast {
            get {
                return CurrentState.isUnicast;
            }
        }

        internal virtual bool UseProfileColor() {
            return HasProfile;
        }

        public virtual bool HasProfile {
            get {
                return CurrentState.hasProfile;
            }
        }

        public bool IsBroadcast {
            get {
                return !CurrentState.isUnicast;
            }
        }

        /// <summary>
        /// Every frame is accepted regardless of content.
        /// </summary>
        internal override bool AcceptFrame(ref Frame hub) {
            return true;
        }

        public SmartsuitHubInfo SuitIds { get; private set; }

        public SmartsuitGeoInfo geoInfo { get; private set; }
        
        /// <summary>
        /// Initialization is needed when frames stopped long enough for `TTL` to run out, or when a
        /// restart was requested. `OnFrameReceived` checks this before it resets `TTL`, so a suit
        /// that reappears after a silence is initialized again.
        /// </summary>
        protected virtual bool SmartsuitNeedsInitialize() {
            return TTL <= 0 || firstTime;
        }

        protected virtual void Initialize() {
            firstTime = true;
        }

        protected virtual void SmartsuitWillInitialize() {
            firstTime = false;
        }

        public string SerialNumber {
            get {
                return SuitIds.UniqueIDHex;
            }
        }

        public string BootloaderVersion {
            get {
                return SuitIds.Bootloader;
            }
        }

        public string FirmwareVersion {
            get {
                return SuitIds.Firmware;
            }
        }

        public string WiFiAPIVersion {
            get {
                return SuitIds.WiFiAPI.ToString();
            }
        }

        /// <summary>
        /// True once the hub IDs carry a nonzero WiFi API version, which `GetHubIds` supplies on a
        /// successful response.
        /// </summary>
        public bool WiFiAPIChecked {
            get {
                return SuitIds.wifi_api_version != 0;
            }
        }


        /// <summary>
        /// Defaults to true so commands are allowed before the hub IDs arrive; the `GetHubIds`
        /// callback in `InitializeLiveActor` replaces it with the real check.
        /// </summary>
        public bool SupportsWiFiAPI { get; private set; } = true;

        /// <summary>
        /// Seconds left before the suit counts as silent: each frame sets it to 2 and `LateUpdate`
        /// subtracts the frame time.
        /// </summary>
        public float TTL { get; private set; } = 2.0f;


        /// <summary>
        /// Maps a sensor address (branch * 32 + link) to a `HumanBodyBones` index; for example 34 =
        /// 1 * 32 + 2 gives 13, the left upper arm. Several addresses share the hips (0, 128, 160)
        /// and the chest (32, 96, 162). Unlisted addresses return 0x37, which callers such as
        /// `OnSmartsuitData` skip by comparing it with their array length.
        /// </summary>
        public static int boneIndexforAddr(int addr) {
            switch (addr) {
                case 0:
                case 128:
                case 160: return 0; // HIPS
                case 161: return 7; // SPINE
                case 32:
                case 96:
                case 162: return 8; // CHEST
                case 163: return 9; // NECK
                case 64: return 10; // HEAD

                case 1: return 1; // LEFT UPPERLEG
                case 2: return 3; // LEFT LOWERLEG
                case 3: return 5; // LEFT FOOT

                case 33: return 11; // LEFT SHOULDER
                case 34: return 13; // LEFT UPPERARM
                case 35: return 15; // LEFT LOWERARM
                case 36: return 17; // LEFT HAND

                case 97: return 12; // RIGHT SHOULDER
                case 98: return 14; // RIGHT UPPERARM
                case 99: return 16; // RIGHT LOWERARM
                case 100: return 18; // RIGHT HAND

                case 129: return 2; // RIGHT UPPERLEG
                case 130: return 4; // RIGHT LOWERLEG
                case 131: return 6; // RIGHT FOOT

                default: return 0x37;
            }
        }

        /// <summary>
        /// Inverse of `boneIndexforAddr` for the listed bones, returning one address per bone (160
        /// for the hips, 162 for the chest). Any other bone returns 0, which maps back to the hips.
        /// </summary>
        public static int SensorAddressForBoneIndex(int boneIndex) {
            switch ((HumanBodyBones)boneIndex) {
                case HumanBodyBones.Hips:
                    return 160;
                case HumanBodyBones.Spine:
                    return 161;
                case HumanBodyBones.Chest:
                    return 162;
                case HumanBodyBones.Neck:
                    return 163;
                case HumanBodyBones.Head:
                    return 64;
                case HumanBodyBones.LeftUpperLeg:
                    return 1;
                case HumanBodyBones.LeftLowerLeg:
                    return 2;
                case HumanBodyBones.LeftFoot:
                    return 3;
                case HumanBodyBones.LeftShoulder:
                    return 33;
                case HumanBodyBones.LeftUpperArm:
                    return 34;
                case HumanBodyBones.LeftLowerArm:
                    return 35;
                case HumanBodyBones.LeftHand:
                    return 36;
                case HumanBodyBones.RightShoulder:
                    return 97;
                case HumanBodyBones.RightUpperArm:
                    return 98;
                case HumanBodyBones.RightLowerArm:
                    return 99;
                case HumanBodyBones.RightHand:
                    return 100;
                case HumanBodyBones.RightUpperLeg:
                    return 129;
                case HumanBodyBones.RightLowerLeg:
                    return 130;
                case HumanBodyBones.RightFoot:
                    return 131;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Lookup table indexed by `HumanBodyBones` value 0 to 18 that gives the same address as
        /// `SensorAddressForBoneIndex`; for example index 11 (LeftShoulder) holds 33.
        /// </summary>
        public int[] BoneOfAddr =
        {
            160,
            1,
            129,
            2,
            130,
            3,
            131,
            161,
            162,
            163,
            64,
            33,
            97,
            34,
            98,
            35,
            99,
            36,
            100
        };


        public uint FirmwareVersionUint {
            get { return SuitIds.firmware; }
        }

        public SmartsuitSensorsInfo SuitInfo {
            get {
                return suitInfo;
            }
        }

        public int HubVersion { get; private set; }

        /// <summary>
        /// Caches the response in `SuitIds` before forwarding it, so the version and serial
        /// properties reflect it by the time `onResponse` runs.
        /// </summary>
        public void GetHubIds(Action<SmartsuitHubInfo> onResponse, Action onFail) {
            /* return suit id */
            CommandSender.I.SendRequest(new SuitIdRequest(this,
                (SmartsuitHubInfo ids) => {
                    SuitIds = ids;
                    onResponse(ids);
                }, onFail));
        }

        /// <summary>
        /// Runs as a coroutine. It waits one frame at a time until the current frame carries an
        /// address, then marks all parts pending and sends the four queries without waiting between
        /// them. Each callback updates only its own part of `initializationState`, so the parts may
        /// complete in any order.
        /// </summary>
        internal protected virtual IEnumerator InitializeLiveActor() {
            while (string.IsNullOrEmpty(IpAddress())) {
                yield return null;
            }

            initializationState = new InitializingState {
                initializingBodyModel = true,
                initializingSensors = true,
                initializingHub = true,

                initializedBodyModelSuccess = false,
                initializedSensorsSuccess = false,
                initializedHubSuccess = false
            };


            // If the version query fails, `HubVersion` falls back to 1.
            GetHubVersion(v => {
                                HubVersion = v;
                                Debug.Log("got back " + v);
                            },
                          () => {
                              HubVersion = 1;
                              Debug.Log("Failed to get back response");
                          });

            GetHubIds((SmartsuitHubInfo msg) => {
                          // Only this callback sets `SupportsWiFiAPI`; until it runs, the default
                          // of true stays in effect.
                          SupportsWiFiAPI = msg.WiFiAPI.Major == SUPPORTED_WIFI_API_MAJOR;
                          initializationState.initializingHub = false;
                          initializationState.initializedHubSuccess = SupportsWiFiAPI;
                          initializationState.timestamp = Time.time;
                      },() => {
                          initializationState.initializingHub = false;
                          initializationState.initializedHubSuccess = false;
                          initializationState.timestamp = Time.time;
                          Debug.LogError($"Failed to get suit ID.");
                      });

            // `GetBodyDimensions` answers at once from the cached `dimensions`, so the body-model
            // part is marked successful during this call.
            GetBodyDimensions((Body msg)=> {
                                  initializationState.initializingBodyModel = false;
                                  initializationState.initializedBodyModelSuccess = true;
                              },
                              ()=> {
                                  initializationState.initializingBodyModel = false;
                                  initializationState.initializedBodyModelSuccess = false;
                                  Debug.LogError($"Failed to set or get body model");
                              });
            
            GetSensorIds((SmartsuitSensorsInfo msg )=> {
                             initializationState.initializingSensors = false;
                             initializationState.initializedSensorsSuccess = true;
                         },
                         ()=> {
                             initializationState.initializingSensors = false;
                             initializationState.initializedSensorsSuccess = false;
                             Debug.LogError($"Failed to get suit info.");
                         });
        }

        /// <summary>
        /// Caches the response in `suitInfo`, which `SuitInfo` returns, before forwarding it.
        /// </summary>
        public void GetSensorIds(Action<SmartsuitSensorsInfo> onResponse, Action onFail) {
            // Get suit Info
            CommandSender.I.SendRequest(new SuitInfoRequest(this,
                (SmartsuitSensorsInfo ids) => {
                    suitInfo = ids;
                    onResponse(ids);
                },()=> { onFail(); }));
        }

        public void GetSmartsuitTransform(Action<SmartsuitTransform> onResponse, Action onFail) {
            CommandSender.I.SendRequest(new SuitPositionRequest(this, onResponse, onFail));
        }

        /// <summary>
        /// Returns an empty string while no frame has been received (`Size` 0) or the frame has no
        /// address; `InitializeLiveActor` polls this until it is non-empty.
        /// </summary>
        public string IpAddress() {
            if (CurrentState.Size > 0 && CurrentState.ipAddress != null) {
                return CurrentState.ipAddress.ToString();
            }
            return "";
        }

        /// <summary>
        /// Queues the restart, then raises `OnResetCommandSent` without waiting for any reply.
        /// </summary>
        public void Restart() {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.RestartSystemUif));
            if (OnResetCommandSent != null) { OnResetCommandSent(); }
        }

        public void HardRestart() {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.RestartSystemHard));
        }

        public void OptimisticHardRestart() {
            CommandSender.I.SendRequest(new OptimisticHardResetRequest(this));
        }

        public void Calibrate() {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.RequestDefferedCalibrate));
        }

        public void Synchronise(int offset) {
            CommandSender.I.SendRequest(new SynchronisationRequest(this, null, null, offset));
        }

        public void SetTimestamp(UInt32 timestamp) {
            CommandSender.I.SendRequest(new SetTimestampRequest(this, null, null, timestamp));
        }

        /// <summary>
        /// Returns whatever `SendRequest` returns for the Kalman init request and raises
        /// `OnResetCommandSent` after queueing it.
        /// </summary>
        public String ReInitKalman(DefaultNamespace.InitKalmanStructs.KalmanInitSensorList info) {
            string ret = CommandSender.I.SendRequest(new InitKalmanRequest(this, null, null, info));
            if (OnResetCommandSent != null) { OnResetCommandSent(); }
            return ret;
        }

        public void Broadcast() {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.SetBroadcast));
        }

        public void Unicast() {
            CommandSender.I.SendRequest(new SuitUnicastRequest(this, null, null));
        }

        public void SendSimpleCommand(SmartsuitCommandMSG cmd) {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte) cmd));
        }

        public void ClearAPose() {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.ClearAlign));
        }

        /// <summary>
        /// Silently ignored, apart from a warning, when the hub's WiFi API major is not supported;
        /// otherwise queues the transform and raises `OnResetCommandSent`.
        /// </summary>
        public void SetSmartsuitTransform(Vector3 position, Quaternion rotation) {
            if (!SupportsWiFiAPI) {
                Debug.LogWarning("The command can't be sent to the suit, since its WiFi API version isn't supported.");
                return;
            }
            CommandSender.I.SendRequest(new SuitPositionSetRequest(this, null, null, rotation, position));
            if (OnResetCommandSent != null) { OnResetCommandSent(); }
        }

        public void RequestRawData() {
            CommandSender.I.SendRequest(new SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.RequestSensorData));
        }

        public void RequestFusedData() {
            CommandSender.I.SendRequest(new SuitSimpleRequest (this, null, null, (byte)SmartsuitCommandMSG.RequestBodyData));
        }

        public void RequestBodyData() {
            CommandSender.I.SendRequest(new SuitSimpleRequest (this, null, null, (byte)SmartsuitCommandMSG.RequestKalman));
        }

        public void RequestNoBodyData() {
            CommandSender.I.SendRequest(new SuitSimpleRequest (this, null, null, (byte)SmartsuitCommandMSG.StopKalman));
        }

        public void ToggleControl() {
            CommandSender.I.SendRequest(new SuitSimpleRequest (this, null, null, (byte)SmartsuitCommandMSG.IPOverride));
        }

        /// <summary>
        /// When the WiFi API is not supported, `onFail` is called synchronously. Otherwise the body
        /// is stored locally at once, and after a half-second delay it is read back through
        /// `GetBodyDimensions`. `SetBody` then runs again with the result, so `OnSetBodyModel` and
        /// `OnAfterSetBodyModel` fire twice per call.
        /// </summary>
        public void ApplyBodyDimensions(Body body, Action<Body> onResponse, Action onFail) {
            if (!SupportsWiFiAPI) {
                Debug.LogWarning("The command can't be sent to the suit, since its WiFi API version isn't supported.");
                onFail.Invoke();
                return;
            }
            SetBodyDimensions(body);
            StartCoroutine(AskBDEnum(
                (Body bd) => {
                    SetBody(bd);
                    onResponse(bd);
                }, onFail));
        }

        /// <summary>
        /// The half-second pause comes before the read-back; `onFail` is only passed on.
        /// </summary>
        IEnumerator AskBDEnum(Action<Body> onResponse, Action onFail) {
            yield return (new WaitForSeconds(0.5f));
            GetBodyDimensions(onResponse, onFail);
        }

        internal void GetHubVersion(Action<int> onResponse, Action onFail) {
            CommandSender.I.SendRequest(new HubVersionRequest(this, onResponse, onFail));
        }

        public void SetBodyDimensions(Body body) {
            SetBody(body);
        }

        /// <summary>
        /// Answers synchronously with the locally cached `dimensions`, which may be unset if
        /// `SetBody` has never run. It sends no request and never calls `onFail`.
        /// </summary>
        public void GetBodyDimensions(Action<Body> onResponse, Action onFail) {
            onResponse(dimensions);
        }

        /// <summary>
        /// Stores the suit's reply in `geoInfo` before forwarding it.
        /// </summary>
        public void GetGeoInfo(Action<SmartsuitGeoInfo> onResponse, Action onFail) {
            CommandSender.I.SendRequest(new SuitGeoInfoRequest(this,
                (SmartsuitGeoInfo info) => {
                    geoInfo = info;
                    onResponse(info);
                }, onFail));
        }

        /// <summary>
        /// Fails synchronously when the WiFi API is unsupported; otherwise `ApplyGeoInfoEnum` sends
        /// the new info, waits half a second, and reads the suit's stored values back through
        /// `GetGeoInfo`.
        /// </summary>
        public void ApplyGeoInfo(SmartsuitGeoInfo geoInfo, Action<SmartsuitGeoInfo> onResponse, Action onFail) {
            if (!SupportsWiFiAPI) {
                Debug.LogWarning("Cannot apply Geo Info to suit, since its WiFi API version isn't supported.");
                onFail.Invoke();
                return;
            }
            StartCoroutine(ApplyGeoInfoEnum(geoInfo, onResponse, onFail));
        }

        IEnumerator ApplyGeoInfoEnum(SmartsuitGeoInfo geoInfo, Action<SmartsuitGeoInfo> onResponse, Action onFail) {
            SetGeoInfo(geoInfo);
            yield return (new WaitForSeconds(0.5f));
            GetGeoInfo(onResponse,onFail);
        }

        internal void SetGeoInfo(SmartsuitGeoInfo geoInfo) {
            CommandSender.I.SendRequest(new SuitGeoInfoSetRequest(this,null, null, geoInfo));
        }



        /// <summary>
        /// Raises `OnSetBodyModel` before `OnAfterSetBodyModel`, so handlers of the second see any
        /// changes made by the first.
        /// </summary>
        internal virtual void SetBody(Body body) {
            dimensions = body;

            if (OnSetBodyModel != null) OnSetBodyModel();
            if (OnAfterSetBodyModel != null) OnAfterSetBodyModel();
        }

        public void SetFPS(Networking.FrameRateValue frameRate) {
            CommandSender.I.SendRequest(new FrameRateSetRequest(this, frameRate, null, null));
        }

        public void CalibrateGyroBias(Action<Frame> onDone, Action onFail) {
            CommandSender.I.SendRequest(new Networking.GyroBiasCalibrationRequest(this, onDone, onFail));
        }

        public void SetAcceleration2G() {
            CommandSender.I.SendRequest(new Acceleration2GRequest(this, null, null));
        }

        public void SetAcceleration8G() {
            CommandSender.I.SendRequest(new Acceleration8GRequest(this, null, null));
        }

        public void SetAcceleration16G() {
            CommandSender.I.SendRequest(new Acceleration16GRequest(this, null, null));
        }

        /// <summary>
        /// Sealed so every frame follows the same order: update state, possibly start
        /// initialization, refresh `TTL`, stop if the WiFi API is unsupported, then run the hooks
        /// and `OnNewFrame`. Each stage is timed separately through `Performance`.
        /// </summary>
        internal sealed override void OnFrameReceived(ref Frame hub) {

            var fr = Performance.StartMeasurement("Smartsuit.OnFrameReceived.all");

            // Compared before `CurrentState` is overwritten; after the assignment the old toggle
            // is lost.
            bool toggleChanged = CurrentState.profileToggle != hub.profileToggle;
            CurrentState = hub;

            bool isFirst = false;
            if (SmartsuitNeedsInitialize()) {
                isFirst = true;
                SmartsuitWillInitialize();
                StartCoroutine(InitializeLiveActor());
            }

            // Reset after the initialization check so that an expired `TTL` is still seen by
            // `SmartsuitNeedsInitialize` on the frame that ends a silence.
            TTL = 2;

            // Once the hub reports an unsupported WiFi API major, frames still update state and
            // `TTL` but are not passed to the hooks or subscribers.
            if (!SupportsWiFiAPI)
                return;

            // A profile toggle change triggers a body-dimension refresh only on frames after the
            // first and only while commands can be sent.
            if ((CanSendCommand() && toggleChanged && !isFirst)) {
                GetBodyDimensions((Body body) => { }, () => { Debug.Log("Failed to get body dimensions."); });
            }

            var mb = Performance.StartMeasurement("Smartsuit.BeforeSmartsuitData");
            BeforeSmartsuitData(ref hub);
            Performance.StopMeasurement(mb);

            var mo = Performance.StartMeasurement("Smartsuit.OnSmartsuitData");
            OnSmartsuitData(ref hub);
            Performance.StopMeasurement(mo);
            
            var ma = Performance.StartMeasurement("Smartsuit.AfterSmartsuitData");
            AfterSmartsuitData(ref hub);
            Performance.StopMeasurement(ma);
                
            var mi = Performance.StartMeasurement("Smartsuit.Invoke");
            if (OnNewFrame != null) OnNewFrame(ref hub);
            Performance.StopMeasurement(mi);
            
            Performance.StopMeasurement(fr);
        }

        protected virtual void BeforeSmartsuitData(ref Frame hub) {}

        protected virtual void AfterSmartsuitData(ref Frame hub) {}


        /// <summary>
        /// Counts `TTL` down each frame; once no frame has arrived for about two seconds,
        /// `CanSendCommand` turns false and the next frame starts initialization again.
        /// </summary>
        protected new void LateUpdate() {
            TTL -= Time.deltaTime;
        }

    }
}
