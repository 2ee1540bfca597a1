/*
 * Runs firmware upgrade sequences for a connected hub over USB and drives a modal's page flags and
 * progress bar while they run. Each sequence calls SetStartFirmwareUpdate, sets the step count,
 * then awaits DoStep once per image. DoStep waits for a port and, when asked, for hub readiness,
 * then flashes through USBHubManager.TryFirmwareUpgrade. On any timeout or non-zero status it
 * shows the fail page and throws. LateUpdate turns the step counter and each step's estimated
 * seconds into a 0 to 1 progress value. State is shared through serialized references, and a
 * static field holds the live instance.
 */
using System;
using System.Threading.Tasks;
using Jalvorix.Smartsuit.Usb;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Jalvorix;
using Studio.Scripts.Definitions;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared;
using TMPro;
using UnityEngine;
using IPanel = Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared.IPanel;


public class FirmwareUpdateModal : StudioPanel, IHaveSerializedProperty
{
    public const bool DISABLE_FIRMWARE_UPDATES = true;
    /// <summary>
    /// File names for the default sequences; each is resolved with the "Studio" folder argument
    /// through the path properties below.
    /// </summary>
    public const string SMARTSUIT_HUB_FIRMWARE_FILENAME = "hub_firmware.sfh";
    public const string SMARTSUIT_BOOTLOADER_FIRMWARE_FILENAME = "hub_bootloader.sbh";
    public const string SMARTSUIT_SENSORR_FIRMWARE_FILENAME = "sensor_firmware.sfs";
    public const string SMARTGLOVES_HUB_FIRMWARE_FILENAME = "gloves_firmware.sfh";

    [SerializeField] private StringReference _bootLoaderUpgradeFilename = new StringReference {constantValue = "hub_bootloader_upgrader.sfh"};
    [SerializeField] private StringReference _redPineFilename = new StringReference {constantValue = "RS9113.NBZ.WC.GEN.OSI.1.7.0.rps"};

    /// <summary>
    /// Estimated seconds per step. DoStep hands one to LateUpdate, which fills that step's share of
    /// the bar over this time; they don't limit how long the real flash may take.
    /// </summary>
    [SerializeField] private FloatReference _hubUpgradeSeconds = new FloatReference {constantValue = 36f};
    [SerializeField] private FloatReference _sensorUpgradeSeconds = new FloatReference {constantValue = 29f};
    [SerializeField] private FloatReference _redPineUpgradeSeconds = new FloatReference {constantValue = 29f};
    [SerializeField] private FloatReference _upgradeUpgradeSeconds = new FloatReference {constantValue = 29f};
    [SerializeField] private FloatReference _bootLoaderUpgradeSeconds = new FloatReference {constantValue = 29f};

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this instance, so
    /// destroying a second instance doesn't clear the live one.
    /// </summary>
    public static FirmwareUpdateModal I;
    /// <summary>
    /// True from SetStartFirmwareUpdate until SetFirmwareComplete or a DoStep failure branch resets
    /// it.
    /// </summary>
    public bool PerformingUpgrade = false;

    /// <summary>
    /// _currentStep counts steps started and _totalSteps is set by each sequence to 1, 3 or 5;
    /// LateUpdate derives the bar from both.
    /// </summary>
    [SerializeField] private IntReference _currentStep;
    [SerializeField] private IntReference _totalSteps;
    [SerializeField] private StringReference _processDescription;
    /// <summary>
    /// Start, SetFirmwareComplete and the DoStep failure branches switch these so exactly one page
    /// flag is true after each transition.
    /// </summary>
    [SerializeField] private BoolReference _startPage = new BoolReference {constantValue = true};
    [SerializeField] private BoolReference _upgradingPage = new BoolReference {constantValue = false};
    [SerializeField] private BoolReference _failPage = new BoolReference {constantValue = false};
    [SerializeField] private BoolReference _successPage = new BoolReference {constantValue = false};


    [SerializeField] private HubIdsReference _hubIds;
    [SerializeField] private FloatReference _upgradeProgress;
    /// <summary>
    /// Time spent in the current step and its estimated total; DoStep resets both and LateUpdate
    /// advances and clamps the first.
    /// </summary>
    private float _currentTotalProgressTime;
    private float _currentProgressTime;
    /// <summary>
    /// _forceFullUpgrade adds the bootloader steps whatever the hub reports; _autoConnect is off
    /// during an upgrade and back on at the end or on failure.
    /// </summary>
    [SerializeField] private BoolReference _forceFullUpgrade = new BoolReference {constantValue = false};
    [SerializeField] private BoolReference _connected = new BoolReference {constantValue = false};
    [SerializeField] private BoolReference _autoConnect = new BoolReference {constantValue = true};
    /// <summary>
    /// DoStep polls coms until it has an entry and writes the chosen port into comName before each
    /// step.
    /// </summary>
    [SerializeField] private StudioStringData coms;
    [SerializeField] private StringReference comName;
    
    [SerializeField] private TextMeshProUGUI firmwareText;
    
    [SerializeField] private GameObject suitIcon;
    [SerializeField] private GameObject gloveIcon;
    [SerializeField] private GameObject upgradeButtonRow;
    [SerializeField] private GameObject incompatibleButtonRow;
    [SerializeField] private TextMeshProUGUI incompatibleText;
    private HubInterface deviceToUpdate = null;
    public string DeviceName { get; private set; }
    public bool IsUpdateButtonInteractable { get; private set; }

    /// <summary>
    /// Fixed image pairs for the latest-version sequence; IsETKHub or IsGPVHub decides which pair
    /// is flashed.
    /// </summary>
    const string SMARTSUIT_ETK_FIRMWARE_NAME = "smartsuit_pro_hub_firmware_v2.5.4-950-release.sfh";
    const string SMARTSUIT_ETK_FIRMWARE_SENSOR_NAME = "smartsuit_pro_sensor_firmware_v2.0.0-1277-release.sfs";
    const string SMARTSUIT_GPV_FIRMWARE_NAME = "smartsuit_pro_hub_firmware_v2.6.3-81-release.sfh";
    const string SMARTSUIT_GPV_FIRMWARE_SENSOR_NAME = "smartsuit_pro_sensor_firmware_v2.0.1-18-release.sfs";

    
    private string SensorFirmwarePath => CrossPlatform.PathStreaming("Studio", SMARTSUIT_SENSORR_FIRMWARE_FILENAME);
    private string HubFirmwarePath => CrossPlatform.PathStreaming("Studio", SMARTSUIT_HUB_FIRMWARE_FILENAME);
    private string GlovesHubFirmwarePath => CrossPlatform.PathStreaming("Studio", SMARTGLOVES_HUB_FIRMWARE_FILENAME);
    private string BootLoaderUpgradePath => CrossPlatform.PathStreaming("Studio", _bootLoaderUpgradeFilename);
    private string RedPineFirmwarePath => CrossPlatform.PathStreaming("Studio", _redPineFilename);
    private string BootLoaderFirmwarePath => CrossPlatform.PathStreaming("Studio", SMARTSUIT_BOOTLOADER_FIRMWARE_FILENAME);
    /// <summary>
    /// A new instance on each access, compared with &gt; against the bootloader the hub reports.
    /// </summary>
    private static HubVersion BootLoaderVersion => new HubVersion(2, 0, 1, 'r');

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        base.Start();
        HidePanel();
    }

    private void LateUpdate()
    {
        // Progress only advances while the upgrading page is shown.
        if (!_upgradingPage)
            return;
        
        // Share of the bar for steps already finished, e.g. step 2 of 3 gives 1/3.
        var lastFinishedStep = ((1f * (_currentStep - 1)) / _totalSteps);
        _currentProgressTime += Time.deltaTime; 
        _currentProgressTime = Mathf.Clamp(_currentProgressTime, 0f, _currentTotalProgressTime);
        // Example: 14.5 s into a 29 s step gives 0.5 / 3 ≈ 0.167, so the bar shows 1/3 + 0.167 =
        // 0.5. The clamp holds the bar at the step's end until DoStep increments _currentStep.
        var currentStepProgress = (_currentProgressTime / _currentTotalProgressTime) / (float)_totalSteps;
        _upgradeProgress.Value = lastFinishedStep + currentStepProgress;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        if (I == this)
            I = null;
    }

    /// <summary>
    /// Visibility is read and written through the IPanel component on the same GameObject.
    /// </summary>
    public bool IsVisible => GetComponent<IPanel>().PanelVisibility;
    public override void HidePanel() => GetComponent<IPanel>().PanelVisibility = false;

    public void UpdateFirmware()
    {
    }

    public override void ShowPanel(PanelRegionManager.PanelHook newhook)
    {
        ShowPanel();
    }

    public override void ShowPanel()
    {
        return;
    }

    public void TryAgain()
    {
        HidePanel();
        ShowPanel();
    }

    async void UpdateSmartSuitFirmware()
    {
        // Three steps are assumed until the bootloader check below raises the count to 5.
        SetStartFirmwareUpdate();
        _totalSteps.Value = 3;
            
        // The port is taken once from the first coms entry and reused for every step, even if coms
        // changes between steps.
        var comToUpdate = coms[0].AsValue();
            
        await USBHubManager.TryGet();

        HubVersion hubBootLoader = _hubIds.Value.bootloader.ToVersion();
            
        await USBHubManager.LogRedpineVersion();
        await USBHubManager.LogSensorInformation();


        // Example: a hub reporting bootloader 1.9.0 is below 2.0.1r, so both bootloader steps run
        // and the total becomes 5; an invalid version takes the same path.
        if (_forceFullUpgrade || !hubBootLoader.IsValid() || BootLoaderVersion > hubBootLoader)
        {
            _totalSteps.Value = 5;
                
            // The upgrader image is flashed first, then the bootloader image, both through
            // USBFunctionUpgradeHub.
            await DoStep<USBFunctionUpgradeHub>(BootLoaderUpgradePath, "Upgrading boot loader step 1/2",_upgradeUpgradeSeconds, comToUpdate);
            await DoStep<USBFunctionUpgradeHub>(BootLoaderFirmwarePath, "Upgrading boot loader step 2/2",_bootLoaderUpgradeSeconds, comToUpdate);
        }
            
            
        await DoStep<USBFunctionUpgradeHub>(HubFirmwarePath, "Upgrading hub firmware",_hubUpgradeSeconds, comToUpdate);
        // Sensor and module steps pass waitForTimeout, so DoStep also polls IsHubReady for up to
        // 30 s before flashing them.
        await DoStep<USBFunctionUpgradeSensors>(SensorFirmwarePath, "Upgrading sensor firmware", _sensorUpgradeSeconds, comToUpdate, true);
        await DoStep<USBFunctionUpgradeRedpine>(RedPineFirmwarePath, "Upgrading modules",_redPineUpgradeSeconds, comToUpdate, true);
            
        // A DoStep failure throws out of this method before this point, so SetFirmwareComplete
        // runs only when every step returned status 0.
        await Task.Delay(3000);
        
        await USBHubManager.TryGet();
        await USBHubManager.LogRedpineVersion();
        await USBHubManager.LogSensorInformation();
        
        SetFirmwareComplete();
    }
    
    async void UpdateSmartSuitFirmwareToLastVersion()
    {
        SetStartFirmwareUpdate();
        _totalSteps.Value = 3;
            
        var comToUpdate = coms[0].AsValue();
            
        await USBHubManager.TryGet();

        HubVersion hubBootLoader = _hubIds.Value.bootloader.ToVersion();
            
        await USBHubManager.LogRedpineVersion();
        await USBHubManager.LogSensorInformation();


        if (_forceFullUpgrade || !hubBootLoader.IsValid() || BootLoaderVersion > hubBootLoader)
        {
            _totalSteps.Value = 5;
                
            await DoStep<USBFunctionUpgradeHub>(BootLoaderUpgradePath, "Upgrading boot loader step 1/2",_upgradeUpgradeSeconds, comToUpdate);
            await DoStep<USBFunctionUpgradeHub>(BootLoaderFirmwarePath, "Upgrading boot loader step 2/2",_bootLoaderUpgradeSeconds, comToUpdate);
        }
            
        // The hub identity is read from the first connected interface after any bootloader steps,
        // not from _hubIds; its prod_assy only picks the error message for unknown hubs.
        HubConfiguration.UUIDData deviceHubIdInfo = USBHubManager.firstConnectedInterface._hubIds.Value;
        uint deviceHubModelHashValue = USBHubManager.firstConnectedInterface._hubIds.Value.prod_assy;


        // A hub already on the latest firmware for its family skips both flashes, so only the
        // module step advances _currentStep before completion sets the bar to 1.
        if (deviceHubIdInfo.IsETKHub())
        {
            if (!deviceHubIdInfo.IsLatestETKFirmware())
            {
                string pathHubFirmwareETK = CrossPlatform.PathStreaming("Studio", SMARTSUIT_ETK_FIRMWARE_NAME);
                await DoStep<USBFunctionUpgradeHub>(pathHubFirmwareETK,"Upgrading hub firmware",_hubUpgradeSeconds, comToUpdate);

                string pathSensorFirmwareETK = CrossPlatform.PathStreaming("Studio", SMARTSUIT_ETK_FIRMWARE_SENSOR_NAME);
                await DoStep<USBFunctionUpgradeSensors>(pathSensorFirmwareETK, "Upgrading sensor firmware", _sensorUpgradeSeconds, comToUpdate, true);
            }
        }
        else if (deviceHubIdInfo.IsGPVHub())
        {
            if (!deviceHubIdInfo.IsLatestGPVFirmware())
            {
                string pathHubFirmwareGPV = CrossPlatform.PathStreaming("Studio", SMARTSUIT_GPV_FIRMWARE_NAME);
                await DoStep<USBFunctionUpgradeHub>(pathHubFirmwareGPV, "Upgrading hub firmware",
                    _hubUpgradeSeconds, comToUpdate);

                string pathSensorFirmwareGPV = CrossPlatform.PathStreaming("Studio", SMARTSUIT_GPV_FIRMWARE_SENSOR_NAME);
                await DoStep<USBFunctionUpgradeSensors>(pathSensorFirmwareGPV, "Upgrading sensor firmware",
                    _sensorUpgradeSeconds, comToUpdate, true);
            }
        }
        else
        {
            // Only the logged message depends on the 50200003 threshold; both branches return.
            if (deviceHubModelHashValue > 50200003)
            {
                Debug.LogError("Maximum supported version. Please visit Studio 2 for further updates");
            }
            else
            {
                Debug.LogError("Uknown hub version. Please contact support");
            }

            // Returning here runs neither SetFirmwareComplete nor a failure branch, so the page
            // flags, PerformingUpgrade and _autoConnect keep the values SetStartFirmwareUpdate
            // gave them.
            return;
        }
        
        await DoStep<USBFunctionUpgradeRedpine>(RedPineFirmwarePath, "Upgrading modules",_redPineUpgradeSeconds, comToUpdate, true);
            
        await Task.Delay(3000);
        
        await USBHubManager.TryGet();
        await USBHubManager.LogRedpineVersion();
        await USBHubManager.LogSensorInformation();
        
        SetFirmwareComplete();
    }

    async void UpdateSmartGlovesFirmware()
    {
        SetStartFirmwareUpdate();
        // The glove hub takes a single hub step, with no bootloader check and no readiness
        // polling.
        _totalSteps.Value = 1;     
        var comToUpdate = coms[0].AsValue();
            
        await USBHubManager.TryGet();
            

        await DoStep<USBFunctionUpgradeHub>(GlovesHubFirmwarePath, "Upgrading hub firmware",_hubUpgradeSeconds, comToUpdate);
            
        await Task.Delay(3000);
        
        await USBHubManager.TryGet();

        SetFirmwareComplete();
    }
    
    private void SetStartFirmwareUpdate()
    {
        PerformingUpgrade = true;
        IsUpdateButtonInteractable = false;
        _autoConnect.Value = false;
        _upgradeProgress.Value = 0f;
        _startPage.Value = false;
        _upgradingPage.Value = true;
        _failPage.Value = false;
        _successPage.Value = false;
        _processDescription.Value = "Stating upgrade";
        // Starting at 0 makes the first DoStep count as step 1.
        _currentStep.Value = 0;
    }

    private void SetFirmwareComplete()
    {
        
        _upgradingPage.Value = false;
        _successPage.Value = true;
        _autoConnect.Value = true;
        // The bar is forced to full whatever the estimates reached; the update button stays
        // disabled, unlike after a failure.
        _upgradeProgress.Value = 1f;
        IsUpdateButtonInteractable = false;
        PerformingUpgrade = false;
        _processDescription.Value = "Upgrade completed";
    }
    
    private async Task DoStep<T>(string path, string description, float currentProgressTime, string comToUpdate,
                                 bool waitForTimeout = false)
        where T : USBFunctionBase
    {
        // startTime only feeds the duration log at the end.
        var startTime = Time.realtimeSinceStartup;
        float timeout = 15;
        // Up to 15 one-second polls for any port; the loop ends as soon as coms has an entry.
        while (coms.Count == 0 && timeout > 0f)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            timeout--;
        }

        // The same variable becomes a 30 s budget for readiness, reduced by the real time each
        // IsHubReady call takes.
        timeout = 30f;
        if (coms.Count == 0)
        {
            // Each failure branch restores auto-connect, the update button and PerformingUpgrade
            // and shows the fail page before throwing, which stops the awaiting sequence.
            _upgradingPage.Value = false;
            _failPage.Value = true;
            _processDescription.Value = "Timeout, no smartsuit found";
            Debug.LogError("Timeout, no Smartsuit was connected");
            _autoConnect.Value = true;
            IsUpdateButtonInteractable = true;
            PerformingUpgrade = false;
            throw new Exception("No smartsuit is connected, timeout");
        }
        
        comName.Value = comToUpdate;
        // Steps without waitForTimeout count as ready and skip the polling loop.
        var hubWasReady = !waitForTimeout;

        Debug.Log(comName.Value);


        while (!hubWasReady && timeout > 0f)
        {
            float startTimeQueryReady = Time.realtimeSinceStartup;
            hubWasReady = await USBHubManager.IsHubReady();
            timeout -= Time.realtimeSinceStartup - startTimeQueryReady;
        }

        if (!hubWasReady)
        {
            _upgradingPage.Value = false;
            _failPage.Value = true;
            _processDescription.Value = "Smartsuit is not ready";
            Debug.LogError("Timeout, smartsuit was not ready");
            _autoConnect.Value = true;
            IsUpdateButtonInteractable = true;
            PerformingUpgrade = false;

            throw new Exception("Smartsuit is not ready timeout");
        }

        await Task.Delay(TimeSpan.FromSeconds(1));
        _currentTotalProgressTime = currentProgressTime;
        _currentProgressTime = 0f;
        Debug.Log(description + " started");
        // Incremented before flashing, so LateUpdate at once treats earlier steps as finished and
        // starts filling this one.
        _currentStep.Value = _currentStep.Value + 1;
        _processDescription.Value = description;
        // A non-zero status is shown with its value, e.g. "Upgrading hub firmware failed (3)".
        int systemStatus = await USBHubManager.TryFirmwareUpgrade<T>(path);
        if (systemStatus != 0)
        {
            _upgradingPage.Value = false;
            _failPage.Value = true;
            _autoConnect.Value = true;
            _processDescription.Value = $"{description} failed ({systemStatus})";
            Debug.LogError($"Failed {description} with status {systemStatus}");
            IsUpdateButtonInteractable = true;
            PerformingUpgrade = false;

            throw new Exception(typeof(T).Name + " Failed to upload " + path);
        }
        else
        {
            Debug.Log($"{description} finished with delay in {Time.realtimeSinceStartup - startTime} seconds");
        }
    }

    public void SaveProperty()
    {
        
    }

    /// <summary>
    /// The modal itself is its serialized property; the explicit gameObject forwards to the
    /// component's GameObject.
    /// </summary>
    public object Property => this;
    GameObject IHaveSerializedProperty.gameObject => base.gameObject;
}
