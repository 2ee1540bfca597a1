/*
 * Drives the diagnostics panels for motion-capture actors and gloves. DiagnosticsPanelActor is
 * bound to one actor through Initialize and subscribes to the receiver's frame event, where it
 * keeps the latest frame whose hub name and playback flag match that actor. Each Update then
 * refreshes the panel's labels, tooltips, buttons and sensor icons from that frame. The shared
 * base class maps hex sensor addresses to icons, colors each icon by its state, and turns the
 * unhealthy icons into one fill-and-direction value for the average image. DiagnosticsPanelGlove
 * colors all of its icons from the time since the glove's last data.
 */
using NorreNix;
using FenroVik;
using Studio.Scripts.Definitions;
using Jalvorix.Smartsuit.Networking;
using Studio.Scripts.Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Panel for a single actor. Nothing happens until Initialize is given a valuable whose Actor
    /// is set, because Update and the frame handler both return early while Actor is null.
    /// </summary>
    public class DiagnosticsPanelActor : DiagnosticsPanelObject, IActorProvider, IHaveSelectable, IHaveSerializedProperty
    {
        [Header("Actor Panel Values")]

        public BoolReference isRecording;

        public Tooltip buttTip;
        [SerializeField]
        private DataSourceActorPort forwardPorts;

        public Text initializingIndicator;

        public GameObject[] bodymodelModeIcons;
        public GameObject[] basicModeIcons;

        public Material AvgMaterial;

        public Image tposeToggleIcon;
        public Sprite tposeToggleOn;
        public Sprite tposeToggleOff;

        public Image sensorsToggleIcon;
        public Sprite sensorsToggleOn;
        public Sprite sensorsToggleOff;

        public Image sensorsModeIcon;
        public Sprite sensorsModeBody;
        public Sprite sensorsModeScreen;

        /// <summary>
        /// Set only by Initialize. Actor, Selectable and IsBroadcasting are all read through it.
        /// </summary>
        public SmartsuitStudioActorValuable actor { get; private set; }

        public spinnerhelper expandIndicator;
        public bool minimized = true;
        public GameObject recIndicator;
        public GameObject doingRecordingIndicator;

        public Text fpsTxt;
        public Text vFpsTxt;

        public Image sensorAverage;

        public Image SensorMagRadar;

        public Image avatarColor;
        public Text nameTxt;
        public Text profileTxt;

        Tooltip ipTip;

        public Transform actorsHead;

        public Image visibilityBtn;
        public Sprite visibilityOn;
        public Sprite visibilityOff;
        public Sprite visibilityKill;

        public ToggleButton broadcastToggle;
        public GameObject restartButton;
        public GameObject calibrationButton;

        public Selectable cameraFocus;

        public ISelectable Selectable => actor;
        public SmartsuitStudioActor Actor => actor?.Actor;

        public object Property => this;
        public bool IsBroadcasting => actor?.Actor.IsBroadcast ?? false;

        /// <summary>
        /// The most recent frame accepted by SuitReceiver_OnSuitFrame, seeded from
        /// Actor.CurrentState in Initialize. UpdateSensors reads its sensors array.
        /// </summary>
        Frame lastFrame;
        /// <summary>
        /// Overwritten by every incoming frame, so it records whether the last frame received was
        /// for this actor, not whether any matching frame has ever arrived.
        /// </summary>
        bool showframe = true;
        bool tposeOn = true;
        public bool bodymodelmode = true;

        /// <summary>
        /// Smoothed values carried between frames so the average image eases toward new readings
        /// instead of jumping.
        /// </summary>
        float _avgmagdirection;
        float _avgmagamount;
        float _avgfeather;

        /// <summary>
        /// Order matters here: icons are mapped before the frame event can trigger sensor updates,
        /// and the body-model icon groups are applied before the first Update. If the valuable
        /// carries no Actor, the method returns before subscribing or touching any UI.
        /// </summary>
        public void Initialize(SmartsuitStudioActorValuable actor)
        {
            this.actor = actor;
            if (!Actor)
            {
                return;
            }

            lastFrame = Actor.CurrentState;
            InitializeSensorIcons();
            // OnDestroy removes this handler even if Initialize returned early; removing a
            // delegate that was never added to a C# event does nothing.
            SmartsuitReceiver.I.OnSuitFrame += SuitReceiver_OnSuitFrame;
            SetBodyModelSensors();

            recIndicator.SetActive(Actor.isPlayback);
            doingRecordingIndicator.SetActive(false);

            nameTxt.text = Actor.HubID;
            ipTip = nameTxt.GetComponentPerformance<Tooltip>();
            // Replaces the assigned material with a copy, so the colors and floats set per frame
            // in UpdateAverageMagneticImage change only this panel's instance and not the shared
            // asset or other panels.
            AvgMaterial = new Material(AvgMaterial);

            actorsHead = Actor.GetComponentPerformance<Animator>().GetBoneTransform(HumanBodyBones.Head);


            // The image gets its own material copy for the same reason, and _Feather is read from
            // that copy so GetAverageSensorColor can use it as the empty-fill value.
            sensorAverage.material = new Material(sensorAverage.material);
            sensorAverage.material.SetColor("_Color", Colors.Green);
            sensorAverage.material.SetColor("_Color2", Colors.Red);

            _avgfeather = sensorAverage.material.GetFloat("_Feather");

            // Playback actors cannot be broadcast to, restarted or calibrated, so those controls
            // are hidden for good; they are never reactivated in this class.
            if (Actor.isPlayback)
            {
                broadcastToggle.gameObject.SetActive(false);
                restartButton.SetActive(false);
                calibrationButton.SetActive(false);
            }
            showframe = true;
            // Called directly so the panel shows correct values at once instead of waiting for
            // Unity's next frame.
            Update();
        }

        /// <summary>
        /// Refreshes every label, sprite and tooltip each frame from the actor's current
        /// properties, then hands sensor coloring to UpdateSensors. The measurement opened below is
        /// closed on the last line, and the null-actor return happens before it is opened, so no
        /// measurement is left open.
        /// </summary>
        void Update()
        {
            if (Actor == null)
            {
                return;
            }
            string measureID = Performance.StartMeasurement("DiagnosticsPanel.update");

            if (ipTip != null)
            {
                ipTip.tip = Actor.IpAddress();
            }

            // tpose button
            if (tposeToggleIcon)
            {
                tposeToggleIcon.sprite = tposeOn ? tposeToggleOn : tposeToggleOff;
            }

            // sensors button
            if (sensorsToggleIcon)
            {
                sensorsToggleIcon.sprite = showsensors ? sensorsToggleOn : sensorsToggleOff;
            }

            // sensors mode is
            if (sensorsModeIcon)
            {
                sensorsModeIcon.sprite = !sensorbodymode ? sensorsModeBody : sensorsModeScreen;
            }

            // fps values
            fpsTxt.text = Actor.RecordedFPS.ToString("0");
            vFpsTxt.text = Actor.FPS.ToString("0");

            // change profile label
            if ((Actor.isPlayback && !string.IsNullOrEmpty(Actor.dimensions.ProfileName)) || (Actor.HasProfile && Actor.initializationState.initializedBodyModelSuccess))
            {
                // Label priority: the profile name when a playback actor has one or a live actor's
                // body model initialized with a profile, otherwise the parent bin's name and
                // color, otherwise a fixed grey default label.
                avatarColor.color = Actor.dimensions.ProfileColor;
                profileTxt.text = Actor.dimensions.ProfileName;
            }
            else if (Actor.Parent is Bin bin)
            {
                avatarColor.color = bin.ElementColor;
                profileTxt.text = bin.ElementName;
            }
            else
            {
                avatarColor.color = Colors.LightGrey;
                profileTxt.text = "Smartsuit Pro";
            }
            // A live actor with no frames shows the kill sprite, which matches
            // ToggleActorVisibility removing the actor in that case. Example: live and FPS 0 gives
            // visibilityKill; FPS 30 with actorDisplay false gives visibilityOff.
            visibilityBtn.sprite = Actor.FPS <= 0 && Actor.isLive ? visibilityKill : Actor.actorDisplay ? visibilityOn : visibilityOff;
            // The button is disabled only while a live actor is being recorded. Playback actors
            // stay clickable during a recording.
            visibilityBtn.GetComponentPerformance<Button>().interactable = !Actor.isLive || isRecording.Value == false;

            UpdateSensors();


            // State index 0 means broadcasting and 1 means not broadcasting.
            broadcastToggle.SilentState = Actor.IsBroadcast ? 0 : 1;
            cameraFocus.interactable = hasFocus();

            // Shown only for live actors in steps 1 to 3. The switch adds one dot per step, and
            // any other step leaves the text unchanged while the indicator is hidden.
            initializingIndicator.gameObject.SetActive(Actor.isLive && Actor.initializationState.Step < 4 && Actor.initializationState.Step > 0);
            switch (Actor.initializationState.Step)
            {
                case 1: initializingIndicator.text = ".  "; break;
                case 2: initializingIndicator.text = ".. "; break;
                case 3: initializingIndicator.text = "..."; break;
            }

            // upgrade button
            uint smartSuitLatestVersion = SmartsuitStudioVersion.SmartSuitFirmwareVesion;
            // Any difference from the bundled firmware version counts as an available update, not
            // only an older version. The tooltip is rebuilt from scratch every frame, and the
            // blocks below append to it.
            if (Actor.isLive && Actor.initializationState.initializedHubSuccess && (Actor.FirmwareVersionUint != smartSuitLatestVersion))
            {
                buttTip.tip = "A new firmware is available for this Smartsuit.\n";
                buttTip.tip += "\nFirmware version:" + Actor.FirmwareVersion;
                buttTip.tip += "\nBootloader version:" + Actor.BootloaderVersion;
            }
            else if (Actor.isPlayback)
            {
                buttTip.tip = "Firmware version:" + Actor.FirmwareVersion;
                buttTip.tip += "\nBootloader version:" + Actor.BootloaderVersion;
            }
            else
            {
                buttTip.tip = "Smartsuit firmware is up to date.\n";
            }

            // Location details are appended for live actors only.
            if (!Actor.isPlayback)
                buttTip.tip += $"\nLocation information\n" +
                    $" - Latitude:\t\t\t{Actor.geoInfo.latitude}\n" +
                    $" - Longitude:\t\t{Actor.geoInfo.longitude}\n" +
                    $" - MagneticField:\t{Actor.geoInfo.earthMagFieldX}, {Actor.geoInfo.earthMagFieldZ}\n" +
                    $" - Gravity:\t\t\t\t{Actor.geoInfo.gravity}";

            // The forward-port line appears only when forwardPorts holds an entry for this
            // sanitized hub ID with the same live flag.
            if (forwardPorts.HasEntry(Actor.HubIDSanitized, (Actor.isLive)))
            {
                buttTip.tip += "\nForward information\n - Forward Port: " + forwardPorts.GetEntryFromActor(Actor.HubIDSanitized, Actor.isLive).value;
            }

            Performance.StopMeasurement(measureID);
        }

        void LateUpdate()
        {
        }


        void OnDestroy()
        {
            SmartsuitReceiver.I.OnSuitFrame -= SuitReceiver_OnSuitFrame;
        }

        /// <summary>
        /// Called for frames from every hub. A frame is kept only when both its name equals this
        /// actor's HubID and its playback state matches, so a live suit and a playback of the same
        /// hub do not overwrite each other.
        /// </summary>
        void SuitReceiver_OnSuitFrame(ref Frame hub)
        {
            if (Actor == null)
            {
                return;
            }
            showframe = Actor.HubID == hub.name && Actor.isPlayback == hub.state.isPlayback;
            if (showframe)
            {
                lastFrame = hub;
            }
        }

        /// <summary>
        /// toggle between maximized and minimized mode
        /// </summary>
        public void ToggleMax()
        {
            // With the special control held, the click focuses the camera on the actor and leaves
            // the panel size unchanged.
            if (StudioInput.SpecialControl())
            {
                FocusActor();
                return;
            }
            if (minimized)
            {
                Maximize();
            }
            else
            {
                Minimize();
            }
            expandIndicator.Set(!minimized);
        }

        /// <summary>
        /// maximizes the panel
        /// </summary>
        public void Maximize()
        {
            minimized = false;
            expandIndicator.Set(!minimized);
        }

        /// <summary>
        /// minimizes the panel
        /// </summary>
        public void Minimize()
        {
            minimized = true;
            expandIndicator.Set(!minimized);
        }


        public void GetGeoInfo()
        {
            // Both callbacks only write to the log: the success path prints the received values,
            // and the failure path prints a message.
            Actor.GetGeoInfo(
                info =>
                {
                    Debug.LogError($"Got: {info.latitude}, {info.longitude}, {info.earthMagFieldX}, {info.earthMagFieldZ}, {info.gravity}");
                },
                () =>
                {
                    Debug.LogError("FAiled to get geo info");
                });
        }

        /// <summary>
        /// upgrade the suit
        /// </summary>
        public void OpenUpgradePanel()
        {
            FirmwareUpdateModal.I.ShowPanel();
        }

        /// <summary>
        /// open dimensions panel for this actor
        /// </summary>
        public void OpenBodyDimensionsPanel()
        {
            BodyDimensionsPanel.I.ShowPanel(Actor, MenuIndex.IndexEdit);
        }

        public void CenterMonkey()
        {
            // ToggleFollow flips the follow state, so it is called only when autoFollow is on,
            // which always leaves following off.
            FenroVik.CameraNavigation.I.ResetToInitial();
            if (FenroVik.CameraNavigation.I.autoFollow)
                FenroVik.CameraNavigation.I.ToggleFollow();
        }

        [ContextMenu("Toggle sensor status")]
        public void ToggleSensorStatus()
        {
            // Only one actor's SensorDiagnostics can be on at a time: every other instance found
            // in the scene is disabled before this actor's is flipped.
            var meSensorDiag = Actor.GetComponentInChildrenPerformance<SensorDiagnostics>();

            foreach (var sensorDiag in FindObjectsOfType<SensorDiagnostics>())
            {
                if (sensorDiag != meSensorDiag)
                {
                    sensorDiag.enabled = false;
                }
            }

            meSensorDiag.enabled = !meSensorDiag.enabled;
        }

        [ContextMenu("Toggle raw diag")]
        public void ToggleRawDiag()
        {
            Extra.IJudgeSensors sensors = Actor.GetComponentInChildrenPerformance<Extra.IJudgeSensors>();
            sensors.enabled = !sensors.enabled;
        }

        public void ToggleBodyModel()
        {
            SensorPositions sensorPositions = Actor.GetComponentInChildrenPerformance<SensorPositions>();
            sensorPositions.enabled = !sensorPositions.enabled;
        }

        public void ToggleBodyModeBones()
        {
            SensorPositions sensorPositions = Actor.GetComponentInChildrenPerformance<SensorPositions>();
            sensorPositions.showbone = !sensorPositions.showbone;
        }

        public void ToggleLockingBalls()
        {
            var footLockingShow = Actor.GetComponentInChildrenPerformance<FootLockingShow>();
            footLockingShow.enabled = !footLockingShow.enabled;
        }

        public void ToggleBodyModelArrows()
        {
            SensorPositions sensorPositions = Actor.GetComponentInChildrenPerformance<SensorPositions>();
            sensorPositions.showArrow = !sensorPositions.showArrow;
        }

        public void ShowDeepLearning()
        {
            if (Research.MachineLearningPanel.I != null)
            {
                if (Research.MachineLearningPanel.I.gameObject.activeSelf)
                {
                    Research.MachineLearningPanel.I.HidePanel();
                }
                else
                {
                    Research.MachineLearningPanel.I.ShowPanel(Actor);
                }
            }
        }

        public void KillActor()
        {
            // Only a live actor whose TTL has gone negative is handed to ActorsManager for
            // removal; playback actors and actors still alive are left alone.
            if (!Actor.isPlayback && Actor.TTL < 0)
            {
                ActorsManager.I.KillDeadLive(Actor);
            }
        }

        public void Focus()
        {
            FenroVik.CameraNavigation.I.Focus(Actor.CenterOfGravity());
        }
        /// <summary>
        /// focus on the actor with this panel
        /// </summary>
        public void FocusActor()
        {
            FenroVik.CameraNavigation.I.Focus(Actor);
        }


        public bool hasFocus()
        {
            return FenroVik.CameraNavigation.I?.focusedActor == Actor;
        }

        /// <summary>
        /// Has no effect while a live actor is being recorded, matching the disabled button in
        /// Update.
        /// </summary>
        public void ToggleActorVisibility()
        {
            if (Actor.isLive && isRecording.Value)
            {
                return;
            }
            // Actors with incoming frames, and all playback actors, have their display toggled. A
            // live actor with no frames goes to KillActor instead, which still acts only if its
            // TTL is below zero.
            if (Actor.FPS > 0 || Actor.isPlayback)
            {
                Actor.actorDisplay = !Actor.actorDisplay;
                var but = visibilityBtn.GetComponentPerformance<Button>();
                var cols = but.colors;
                cols.disabledColor = Actor.actorDisplay ? Color.gray : Color.gray;
                but.colors = cols;
            }
            else
            {
                KillActor();
            }
        }


        public void ClearCalibration()
        {
            Actor.ClearAPose();
        }

        [Obsolete("Calibrate heading was a test feature that is not used anymore. Should be removed.")]
        public void CalibrateHeading()
        {
        }

        /// <summary>
        /// Flips only the state shown by sensorsToggleIcon in Update.
        /// </summary>
        bool showsensors = false;

        public void ShowSensors()
        {
            showsensors = !showsensors;
        }

        /// <summary>
        /// Flips only sensorsModeIcon, which shows sensorsModeBody while this flag is false.
        /// </summary>
        bool sensorbodymode = false;
        public void ShowSensorModeBody()
        {
            sensorbodymode = !sensorbodymode;
        }

        [ContextMenu("Toggle inspect sensors")]
        public void ToggleInspectSensors()
        {
            var sensors = Actor.GetComponentInChildrenPerformance<IJudgeSensorJustHeading>();
            sensors.enabled = !sensors.enabled;
        }


        /// <summary>
        /// Chooses the icon set from the first sensor address in the last frame. An empty sensors
        /// array keeps the default of 160, which selects body-model mode. Example: a first address
        /// of 200 gives true and 100 gives false.
        /// </summary>
        void TestBodyModelSensors()
        {
            var firstSensorAddress = 160;

            if (lastFrame.sensors.Length > 0)
                firstSensorAddress = lastFrame.sensors[0].addr;

            var shouldActivate = firstSensorAddress >= 160;
            // The icon groups are changed only when the mode flips, not on every frame.
            if (bodymodelmode != shouldActivate)
            {
                bodymodelmode = shouldActivate;
                SetBodyModelSensors();
            }
        }


        void SetBodyModelSensors()
        {
            ToggleActiveGroup(ref basicModeIcons, !bodymodelmode);
            ToggleActiveGroup(ref bodymodelModeIcons, bodymodelmode);
        }

        void ToggleActiveGroup(ref GameObject[] gos, bool set)
        {
            // The predicate always returns true, so every object in the array gets SetActive(set).
            gos.WhereAndAct(g => true, go => { go.SetActive(set); });
        }

        protected override void UpdateSensors()
        {
            // update the sensors on the full body suit, based on sensor data. when the individual ones are active and the TTL is positive
            if ((showframe || Actor.TTL > 0))
            {
                // Guard against a frame with no sensors array. The block runs when the last frame
                // matched this actor or the actor's TTL is still positive.
                if (lastFrame.sensors == null) return; // should never happen on a live one, so this is a error

                TestBodyModelSensors();

                foreach (var sensor in lastFrame.sensors)
                {
                    var sensorIcon = GetSensorIcon(sensor.addr);
                    // Sensors in the frame with no configured icon are skipped. Icons whose sensor
                    // is missing from the frame keep their previous state.
                    if (sensorIcon == null) continue;
                    sensorIcon.Tip.tip = "Sensor: " + sensor.HEX +
                        "\nSupports local settings:\t" + Actor.SuitIds.WiFiAPI.SupportsLocalSettings +
                        "\nTrust local settings:\t" + sensor.Local_settings_trust +
                        "\nHas iron:\t" + sensor.MagneticInterference;

                    // The first matching branch wins: Off for a live actor past its TTL; NoTrust
                    // when the suit supports local settings but its geo info is not selected in
                    // DataSourceManager; Magnetic when the sensor does not trust local settings or
                    // reports interference; otherwise Active.
                    if (Actor.TTL < 0 && Actor.isLive)
                    {
                        SetSensorState(sensorIcon, DiagnosticsPanelObject.DiagnosticSensorState.Off);
                    }
                    else if (Actor.SuitIds.WiFiAPI.SupportsLocalSettings && Actor.isLive && !DataSourceManager.I.IsGeoInfoSelected(Actor.geoInfo))
                    {
                        // switch red if local settings has not been loaded
                        SetSensorState(sensorIcon, DiagnosticsPanelObject.DiagnosticSensorState.NoTrust);
                    }
                    else if (!sensor.Local_settings_trust && Actor.SuitIds.WiFiAPI.SupportsLocalSettings)
                    {
                        SetSensorState(sensorIcon, DiagnosticsPanelObject.DiagnosticSensorState.Magnetic);
                    }
                    else if (sensor.MagneticInterference)
                    {
                        // check for magnetism
                        SetSensorState(sensorIcon, DiagnosticsPanelObject.DiagnosticSensorState.Magnetic);

                    }
                    else
                    {
                        SetSensorState(sensorIcon, DiagnosticsPanelObject.DiagnosticSensorState.Active);
                    }
                }
            }

            // These run every frame even when no frame is shown, so the average image and
            // recording indicator follow TTL and recording state independently.
            UpdateAverageMagneticImage();

            doingRecordingIndicator.SetActive(Actor.isLive && isRecording.Value);
        }

        void UpdateAverageMagneticImage()
        {
            if (Actor.TTL > 0)
            {
                // The states just set by SetSensorState feed this average, so it must run after
                // the per-sensor loop.
                GetAverageSensorColor(out float pct, out float magneticDirection, _avgfeather);

                // LerpAngle takes the short way around 360 degrees. At 60 fps the rate is about
                // 0.05 per frame for direction and about 0.017 for fill, so fill settles about
                // three times slower.
                _avgmagdirection = Mathf.LerpAngle(_avgmagdirection, magneticDirection, Time.deltaTime * 3f);
                _avgmagamount = Mathf.Lerp(_avgmagamount, pct, Time.deltaTime);

                sensorAverage.material = AvgMaterial;
                sensorAverage.color = Color.white;
                sensorAverage.material.SetColor("_Color", sensorColors.SensorColorActive);
                sensorAverage.material.SetColor("_Color2", sensorColors.SensorColorMagnetic);

                // The signed angle from GetAverageSensorColor is passed as a fraction of a turn;
                // for example -90 degrees becomes -0.25.
                sensorAverage.material.SetFloat("_Direction", _avgmagdirection / 360f);
                sensorAverage.material.SetFloat("_Fill", _avgmagamount);

            }
            else
            {
                // Clearing the material lets the plain off color show once the actor's TTL is zero
                // or below.
                sensorAverage.material = null;
                sensorAverage.color = sensorColors.SensorColorOff;
            }
        }

        public void RequestRaw()
        {
            Actor.RequestRawData();
        }

        public void RequestFused()
        {
            Actor.RequestFusedData();
        }

        public void ToggleBroadcast(int index)
        {
            // The index argument is not read; the current unicast state alone decides which way to
            // switch.
            if (Actor.IsUnicast)
                Actor.Broadcast();
            else
                Actor.Unicast();
        }

        public void Broadcast()
        {
            Actor.Broadcast();
        }


        public void SendToMe()
        {
            Actor.Unicast();
        }

        public void RestartSuit()
        {
            Actor.Restart();
        }

        public void SaveProperty()
        {
        }
    }

    // small class that wraps the sensor gui object for each sensor and displays tooltips when clicked
    [Serializable]
    public class SensorIcon
    {
        /// <summary>
        /// Written by SetSensorState and read by GetAverageSensorColor.
        /// </summary>
        [HideInInspector]
        public DiagnosticsPanelObject.DiagnosticSensorState state = DiagnosticsPanelObject.DiagnosticSensorState.Active;
        public string hex;
        public Image icon;
        public string sensor;

        public int sensorAddr;

        Tooltip _tip = null;
        /// <summary>
        /// Looks up the Tooltip on the icon the first time it is read and reuses it afterwards.
        /// </summary>
        public Tooltip Tip
        {
            get
            {
                if (_tip == null)
                {
                    _tip = icon.GetComponentPerformance<Tooltip>();
                }
                return _tip;
            }

        }
    }

    /// <summary>
    /// One color per DiagnosticSensorState, used by SetSensorState and by the actor panel's off and
    /// average colors.
    /// </summary>
    [Serializable]
    public class SensorColorStates
    {
        public Color SensorColorActive;
        public Color SensorColorMagnetic;
        public Color SensorColorNoTrust;
        public Color SensorColorOff;
    }

    /// <summary>
    /// Glove panel. The glove reports no per-sensor state, so all of its icons share one state
    /// derived from how fresh the data is.
    /// </summary>
    public class DiagnosticsPanelGlove : DiagnosticsPanelObject
    {

        public Text fpsTxt;

        SmartGloves smartGlove;
        public void Initialize(SmartGloves smartGlove)
        {
            this.smartGlove = smartGlove;
            InitializeSensorIcons();
        }

        void Update()
        {
            if (smartGlove == null) return;
            UpdateSensors();
            fpsTxt.text = (smartGlove.FPS).ToString();
        }

        /// <summary>
        /// update the state of the sensors
        /// </summary>
        protected override void UpdateSensors()
        {
            // Seconds since the glove last delivered data. Example: 0.01 gives Active, 0.05 gives
            // Magnetic and 0.3 gives Off, for every icon alike.
            var td = Time.time - smartGlove.LastTimestamp;
            foreach (var sensor in sensorIcons)
            {
                var state = DiagnosticSensorState.Active;
                if (td < 0.02f)
                {
                    state = DiagnosticSensorState.Active;
                }
                else if (td < 0.1f)
                {
                    state = DiagnosticSensorState.Magnetic;
                }
                else
                {
                    state = DiagnosticSensorState.Off;
                }
                SetSensorState(sensor, state);
            }
        }
    }

    // abstract class for diagnostics panel of either Actors or Gloves
    // it handles updates of color states on the sensors
    public abstract class DiagnosticsPanelObject : MonoBehaviour
    {
        [HideInInspector]
        public SensorColorStates sensorColors;
        [Header("Sensors")]
        public GameObject sensorsContainer;

        public SensorIcon[] sensorIcons;
        [Serializable]
        public enum DiagnosticSensorState
        {
            Active,
            Magnetic,
            NoTrust,
            Off
        }

        /// <summary>
        /// Filled once by InitializeSensorIcons. Both address lookups and the average calculation
        /// go through it rather than through the sensorIcons array.
        /// </summary>
        Dictionary<int, SensorIcon> addrToIcon = new Dictionary<int, SensorIcon>(); // map from address to sensor icon for icon updates
        protected abstract void UpdateSensors();

        /// <summary>
        /// Must run exactly once per panel before any lookup. Dictionary.Add throws on a repeated
        /// address, so a second call, or two icons with the same hex, raises an exception.
        /// </summary>
        protected void InitializeSensorIcons()
        {
            foreach (var icon in sensorIcons)
            {
                // Hex text is parsed without a prefix, so "1F" gives 31. A string with "0x" or
                // other non-hex characters throws FormatException.
                icon.sensorAddr = int.Parse(icon.hex, System.Globalization.NumberStyles.HexNumber);
            }
            foreach (var icon in sensorIcons)
            {
                addrToIcon.Add(icon.sensorAddr, icon);
            }
        }

        protected void ResetSensorColors()
        {
            foreach (var sensor in sensorIcons)
            {
                sensor.icon.color = sensorColors.SensorColorOff;
            }
        }

        protected SensorIcon GetSensorIcon(int address)
        {
            SensorIcon sensorIcon;
            if (addrToIcon.TryGetValue(address, out sensorIcon))
            {
                return sensorIcon;
            }
            // Returns null for an address with no icon; callers must check before using the
            // result.
            return null;
        }

        /// <summary>
        /// The state is always stored, but the color is written only when it differs, avoiding
        /// needless graphic updates on every frame.
        /// </summary>
        protected void SetSensorState(SensorIcon sensorIcon, DiagnosticSensorState state)
        {
            sensorIcon.state = state;
            var col = sensorIcon.icon.color;
            switch (state)
            {
                case DiagnosticSensorState.Active:
                    if (col != sensorColors.SensorColorActive)
                    {
                        sensorIcon.icon.color = sensorColors.SensorColorActive;
                    }
                    break;
                case DiagnosticSensorState.Magnetic:
                    if (col != sensorColors.SensorColorMagnetic)
                    {
                        sensorIcon.icon.color = sensorColors.SensorColorMagnetic;
                    }
                    break;
                case DiagnosticSensorState.NoTrust:
                    if (col != sensorColors.SensorColorNoTrust)
                    {
                        sensorIcon.icon.color = sensorColors.SensorColorNoTrust;
                    }
                    break;
                case DiagnosticSensorState.Off:
                    if (col != sensorColors.SensorColorOff)
                    {
                        sensorIcon.icon.color = sensorColors.SensorColorOff;
                    }
                    break;
            }

        }

        /// <summary>
        /// Returns the share of icons that are Magnetic or NoTrust as pct, and the direction of
        /// their center relative to the center of all icons as magneticDirection. Active and Off
        /// icons count toward the overall center only.
        /// </summary>
        protected void GetAverageSensorColor(out float pct, out float magneticDirection, float avgFeather = 0)
        {
            var meanPosition = Vector3.zero;
            var meanPositionUnhealthy = Vector3.zero;
            var count = 0;

            foreach (var sensorIcon in addrToIcon.Values)
            {

                switch (sensorIcon.state)
                {
                    case DiagnosticSensorState.Active: // a good sensor has no influence
                        break;
                    case DiagnosticSensorState.Magnetic: // important
                    case DiagnosticSensorState.NoTrust: // important
                        meanPositionUnhealthy += sensorIcon.icon.transform.position;
                        count += 1;
                        break;
                    case DiagnosticSensorState.Off: // when it's off it's also not important
                        break;
                }
                meanPosition += sensorIcon.icon.transform.position;
            }
            // means
            meanPosition /= addrToIcon.Count;
            // With no unhealthy icons, count is zero and this gives a NaN vector. That NaN carries
            // through the angle and is caught after magneticDirection is computed.
            meanPositionUnhealthy /= count;
            // relativity
            meanPositionUnhealthy -= meanPosition;
            // how many percent of the  sensors are unhealthy/active, if all are healthy -> 0
            pct = (1f / (addrToIcon.Count) * count);
            // direction from 0 to 360 degrees, where healthy values do not interfere. so it's just -1xy coords
            var angleFromLeft = Vector3.Angle(meanPositionUnhealthy, Vector3.right);
            // offset from math: 0° = right, 180° = left => need to invert also top <-> bottom
            var bottom = Mathf.Sign(Vector3.Dot(meanPositionUnhealthy, Vector3.down));
            // The angle from the right axis lies between 0 and 180, and Mathf.Sign makes it
            // negative when the unhealthy center is above the overall center. Example: unhealthy
            // icons gathered straight above give 90 times -1, which is -90.
            magneticDirection = angleFromLeft * bottom;
            // if no unhealthy values set to zero
            if (float.IsNaN(magneticDirection)) magneticDirection = 0;

            // Example: 5 unhealthy icons out of 20 give a pct of 0.25. With none, pct becomes the
            // negative feather, so the fill sits just past empty instead of at zero.
            if (pct == 0) pct = -avgFeather;
        }


        /// <summary>
        /// Sets the sensor group's visibility directly; the overload below flips it instead.
        /// </summary>
        public void ToggleSensorsContainer(bool enable)
        {
            sensorsContainer.SetActive(enable);
        }

        /// <summary>
        /// hide or show the sensor gui group
        /// </summary>
        public void ToggleSensorsContainer()
        {
            sensorsContainer.SetActive(!sensorsContainer.activeSelf);
        }
    }
}
