/*
 * Drives the panel that writes Wi-Fi settings to suits plugged in over USB. It keeps one entry row
 * per COM port in USBHubManager.comToInterfaces, a list of selected hub interfaces, and form
 * fields that mirror one configuration. Port changes, selection toggles and data loads all lead
 * into InstantiateDeviceEntries, UpdateUIFromConfig and UpdateMenuButtons, so the form and buttons
 * are redrawn from that shared state. The form shows the first selected interface's configuration,
 * and per-device fields unlock only when exactly one interface is selected. UploadConfiguration
 * reads the form back into a new config, keeps a copy for reuse and passes it with the whole
 * selection to USBHubManager.TryWrite, whose callback stores the status and shows any error.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using Studio.Scripts.Definitions.Generics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UsbInterfacePanel : StudioPanel, IStatusProvider
{

    /// <summary>
    /// Set in Awake to the last instance that woke; IsVisible reads it.
    /// </summary>
    public static UsbInterfacePanel I;

    /// <summary>
    /// Holds a copy of the settings from the latest upload; ShowReuseSettings replays it, and the
    /// reuse button stays disabled while it is empty.
    /// </summary>
    [SerializeField]
    private WifiSettingsConfig lastWifiSettings;

    [Header("Header Values")]

    [SerializeField] GameObject connectDeviceLabel;

    [SerializeField] GameObject connectedDevicesContainer;

    [Header("Menu Buttons")]

    [SerializeField] Button reuseSettingsButton;
    [SerializeField] Button applyNewSettingsButton;


    [Header("Editor Values")]

    [SerializeField] TextMeshProUGUI suitNameText;
    [SerializeField] Button suitNameRandomGenerationButton;

    [SerializeField] InputField ssidInputField;
    [SerializeField] Dropdown ssidDropDown;
    [SerializeField] InputField passwordInputField;

    [SerializeField] InputField receiverIPInputField;
    [SerializeField] IPMatchSubnet receiverIPValidation;

    [SerializeField] InputField receiverPortInputField;
    [SerializeField] UIntVariable receiverPortVariable;

    [Header("Advanced Values")]

    [SerializeField] WiFiCreateOptions wifiOptions;
    [SerializeField] Dropdown securityTypeDropDown;

    [SerializeField] Dropdown wifiFrequencyBandDropDown;
    [SerializeField] Button dhcpAutomaticButton;
    [SerializeField] Button dhcpManualButton;
    /// <summary>
    /// Written only by SetDHCPMode and read by CreateConfigFromUI when the config is built.
    /// </summary>
    private Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode dhcpMode;

    [SerializeField] InputField smartsuitIPInputField;
    [SerializeField] InputField gatewayInputField;

    [Header("Device Entries")]

    [SerializeField] GameObject deviceEntryParent;
    [SerializeField] USBDeviceEntry deviceEntryPrefab;

    [Header("Panels")]

    [SerializeField] TextMeshProUGUI connectedDevicesText;
    [SerializeField] CanvasGroup wifiApplySettingsPanel;
    [SerializeField] GameObject wifiSettingsPanel;

    [Header("Error Values")]

    [SerializeField] GameObject errorContainer;
    [SerializeField] TextMeshProUGUI errorTitle;
    [SerializeField] TextMeshProUGUI errorCode;
    [SerializeField] TextMeshProUGUI errorDescription;
    [SerializeField] GoToURL errorLink;


    /// <summary>
    /// Found on this GameObject in Awake; ShowPanel and HidePanel change visibility through it, so
    /// it must exist before either is called.
    /// </summary>
    private Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared.IPanel panel = null;

    /// <summary>
    /// Stays -1 until ShowPanel resets it to 0; after that it holds the last code returned by a
    /// write, where 0 means success.
    /// </summary>
    private int status = -1;
    /// <summary>
    /// Set once a write completes and cleared by ShowPanel, so a port change can close the panel
    /// only after a write.
    /// </summary>
    private bool isConfigured = false;

    private const int SUIT_MAX_LETTERS = 3;
    private const string STUI_ACCEPTED_CHARACTERS = "abcdefghijklmnopqrstuvwxyz0123456789";
    /// <summary>
    /// Keyed by COM port name, so each port has at most one entry row.
    /// </summary>
    private Dictionary<string, USBDeviceEntry> deviceEntries = new Dictionary<string, USBDeviceEntry>();
    private List<HubInterface> selectedHubDevices = new List<HubInterface>();
    /// <summary>
    /// Null when nothing is selected; otherwise the earliest selection still in the list, whose
    /// config the form shows by default.
    /// </summary>
    private HubInterface firstSelectedInterface            => selectedHubDevices.Count <= 0 ? null : selectedHubDevices[0];
    /// <summary>
    /// Fields locked and unlocked together by the processing and scanning flags; filled in
    /// InitializeFields.
    /// </summary>
    private List<Selectable> selectables;


    void Awake()
    {
        I = this;
        this.panel = GetComponent<Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared.IPanel>();
    }

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Usb interface panel starting");
        base.Start();

        InitializeFields();
        // Builds rows for ports that are already open, before listening for later port changes.
        InstantiateDeviceEntries();

        // Register as needed event listeners
        USBHubManager.onComPortsChanged += USBHubManager_onComPortsChanged;

        // Picking a network in the options list copies its band index and security mode into the
        // dropdowns through SelectionChanged.
        wifiOptions.OnWiFiSelected.AddListener(SelectionChanged);
    }

    private void SetDHCPMode(Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode mode)
    {
        // IP validation runs only in MANUAL mode; switching to AUTOMATIC turns it off and calls
        // UpdateSlaves on the validator before the mode is stored.
        receiverIPValidation.enabled = mode == Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.MANUAL;

        if (mode == Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.AUTOMATIC)
            receiverIPValidation.UpdateSlaves();

        this.dhcpMode = mode;
    }

    void InitializeFields()
    {
        selectables = new List<Selectable>
        {
            ssidInputField,
            ssidDropDown,
            passwordInputField,
            receiverIPInputField,
            receiverPortInputField,

            securityTypeDropDown,
            wifiFrequencyBandDropDown,
            smartsuitIPInputField,
            gatewayInputField,
        };

        // Only the security dropdown is filled from its enum here; the band dropdown keeps the
        // options it already has.
        PopulateDropDown<Jalvorix.Smartsuit.Usb.HubConfiguration.SecurityType>(securityTypeDropDown);
        suitNameRandomGenerationButton.onClick.AddListener(SuitRandomizeName);
        dhcpAutomaticButton.onClick.AddListener(() =>
        {
            SetDHCPMode(Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.AUTOMATIC);
        });
        dhcpManualButton.onClick.AddListener(() =>
        {
            SetDHCPMode(Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.MANUAL);
        });

        // Clears any leftover rows and the matching dictionary, so InstantiateDeviceEntries starts
        // from an empty set.
        HelperFunctions.DestroyChildren(deviceEntryParent);
        deviceEntries.Clear();

        // The hint and the device list exclude each other, chosen by whether any COM port has an
        // interface.
        connectDeviceLabel.SetActive(USBHubManager.comToInterfaces.Count == 0);
        connectedDevicesContainer.SetActive(USBHubManager.comToInterfaces.Count != 0);

        errorContainer.SetActive(false);
    }

    void SuitRandomizeName()
    {
        // A random name is given only to a single selection; with none or several, the click does
        // nothing.
        if (selectedHubDevices.Count == 0 || selectedHubDevices.Count > 1)
            return;

        string newName = "";

        // Draws SUIT_MAX_LETTERS characters with replacement from the 36-character set and
        // uppercases them, so indices 0, 27 and 35 give "A19".
        for (int i = 0; i < SUIT_MAX_LETTERS; ++i)
        {
            int index = UnityEngine.Random.Range(0, STUI_ACCEPTED_CHARACTERS.Length);
            newName += STUI_ACCEPTED_CHARACTERS[index];
        }

        firstSelectedInterface.config.suitName = newName.ToUpper();
        // Redraws the form and every entry row so the new name shows at once.
        UpdateUIFromConfig();
        UpdateEntries();
    }

    void UpdateEntries()
    {
        foreach (var entry in deviceEntries.Values)
        {
            entry.UpdateValues();
        }
    }


    void InstantiateDeviceEntries()
    {
        // Stale rows are removed first, so an unplugged device also leaves the selection before
        // new ones are added.
        DestroyNonExistingDeviceEntries();

        foreach (var item in USBHubManager.comToInterfaces.Values)
        {
            // Ports that already have a row are skipped, so repeated calls add rows only for new
            // ports and subscribe to onDataLoaded once per new row.
            if (!deviceEntries.ContainsKey(item.config.comName))
            {
                item.onDataLoaded += HubInterface_onDataLoaded;

                USBDeviceEntry entry = Instantiate(deviceEntryPrefab, deviceEntryParent.transform, false);
                entry.gameObject.SetActive(true);
                entry.Initialize(item);
                entry.onSelectedChanged += Entry_onSelectedChanged;
                entry.name = $"{deviceEntryPrefab.name}_{item.config.comName}";

                deviceEntries.Add(item.config.comName, entry);

                // Each newly found device starts out selected, so plugging in a suit adds it to
                // the next write.
                AddSelectedDevice(item);
            }
        }

        CheckForNonConnectedSuits();
    }

    void SelectionChanged(Jalvorix.Smartsuit.Usb.HubConfiguration.USB_scan_info_t option)
    {
        Debug.Log($"Setting wifi band {option.rf_channel_index}");

        // Both values are dropdown option indices: the band comes from the scan's
        // rf_channel_index, and the security type from the numeric security_mode.
        wifiFrequencyBandDropDown.value = option.rf_channel_index;
        securityTypeDropDown.value = (int) option.security_mode;
    }

    void ScanningChanged(bool value)
    {
        UpdateUIFromConfig();
    }

    void DestroyNonExistingDeviceEntries()
    {
        // Create new list, so we don't change the container while removing entries
        foreach (var entry in new List<string>(deviceEntries.Keys))
        {
            if (!USBHubManager.comToInterfaces.ContainsKey(entry))
            {
                var deviceEntry = deviceEntries[entry];

                // The interface leaves the selection before its row is destroyed, so no later
                // write targets a port that is gone.
                RemoveSelectedDevice(deviceEntry.hubInterface);

                Destroy(deviceEntry.gameObject);
                deviceEntries.Remove(entry);
            }
        }
    }


    void CheckForNonConnectedSuits()
    {
        wifiApplySettingsPanel.interactable = USBHubManager.comToInterfaces.Count > 0;

        // With no ports, the panel falls back to the apply/reuse choice screen, which was also
        // made non-interactive above.
        if (USBHubManager.comToInterfaces.Count == 0)
        {
            ShowApplySettings();

            connectedDevicesText.text = "There are not any connected devices";

            return;
        }

        connectedDevicesText.text = "Connected devices";
    }


    void UpdateUIFromConfig(WifiSettingsConfig config = null)
    {

        // The form is locked while a USB operation or a Wi-Fi scan is running, as reported by
        // USBHubManager.instance.
        bool isEditable = !USBHubManager.instance.processingVar.Value && !USBHubManager.instance.wifiScanningVar.Value;
        foreach (var item in selectables)
        {
            item.interactable = isEditable;
        }

        // Default to first selected device
        if (config == null)
            config = firstSelectedInterface?.config;


        // The name strip lists every selected suit, each followed by four spaces with NUL
        // characters removed, so names "AB\0" and "C19" show as "AB    C19    ".
        suitNameText.text = "";
        foreach (var item in selectedHubDevices)
        {
            var suitName = item.config.suitName ?? "";
            suitNameText.text += $"{suitName.Replace("\0", "")}    ";
        }
        // Resizes the parent layout now instead of at the next layout pass, because the text
        // length has just changed.
        LayoutRebuilder.ForceRebuildLayoutImmediate(suitNameText.transform.parent as RectTransform);

        // The config is null only when no settings were passed and nothing is selected; then text
        // fields are blanked and numeric fields set to 0.
        ssidInputField.text = config?.wifiSSID ?? "";
        passwordInputField.text = config?.wifiPassword ?? "";
        receiverIPInputField.text = config?.serverIP ?? "";
        receiverPortInputField.text = config?.port.ToString() ?? "";
        receiverPortVariable.Value = (uint)(config?.port ?? 0);

        securityTypeDropDown.value = (int)(config?.wifiSecurityType ?? 0);

        wifiFrequencyBandDropDown.value = (int)(config?.wifiBand ?? 0);
        smartsuitIPInputField.text = config?.deviceIP ?? "";
        // Device IP, gateway, name randomising and manual DHCP unlock only for exactly one
        // selection.
        smartsuitIPInputField.interactable = selectedHubDevices.Count == 1 && isEditable;
        gatewayInputField.text = config?.gatewayIP ?? "";
        gatewayInputField.interactable = selectedHubDevices.Count == 1 && isEditable;
        suitNameRandomGenerationButton.interactable = selectedHubDevices.Count == 1 && isEditable;
        dhcpManualButton.interactable = selectedHubDevices.Count == 1 && isEditable;

        // Several selections, or a config set to AUTOMATIC, force AUTOMATIC; only a single
        // selection whose config is MANUAL shows MANUAL. Invoking the click also reruns the
        // listener added in InitializeFields.
        if (config?.dhcpMode == Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.AUTOMATIC || selectedHubDevices.Count != 1)
        {
            SetDHCPMode(Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.AUTOMATIC);
            dhcpAutomaticButton.onClick.Invoke();
        }
        else
        {
            SetDHCPMode(Jalvorix.Smartsuit.Usb.HubConfiguration.DhcpMode.MANUAL);
            dhcpManualButton.onClick.Invoke();
        }
    }

    WifiSettingsConfig CreateConfigFromUI()
    {
        // Creates a fresh WifiSettingsConfig on every call, so the returned object is never shared
        // with the form.
        var config = ScriptableObject.CreateInstance<WifiSettingsConfig>();

        config.serverIP         = receiverIPInputField.text;
        config.dhcpMode         = dhcpMode;
        config.gatewayIP        = gatewayInputField.text;
        // uint.Parse throws on empty, negative or non-numeric port text, which ends the upload
        // before any write.
        config.port             = uint.Parse(receiverPortInputField.text);
        config.deviceIP         = smartsuitIPInputField.text;
        // Dropdown indices are cast straight to the enums, so option positions must match the enum
        // values.
        config.wifiBand         = (Jalvorix.Smartsuit.Usb.HubConfiguration.RsiBand)wifiFrequencyBandDropDown.value;
        config.wifiPassword     = passwordInputField.text;
        config.wifiSecurityType = (Jalvorix.Smartsuit.Usb.HubConfiguration.SecurityType)securityTypeDropDown.value;
        config.wifiSSID         = ssidInputField.text;

        return config;
    }

    void UpdateMenuButtons()
    {
        // HasValidSelectedDevices checks every interface in USBHubManager, not only the selected
        // ones.
        var isValidSelection = HasValidSelectedDevices();

        applyNewSettingsButton.interactable = isValidSelection;
        // Reuse also needs settings saved by an earlier upload.
        reuseSettingsButton.interactable = isValidSelection && !lastWifiSettings.IsEmpty();
    }

    void USBHubManager_onComPortsChanged(object sender, EventArgs e)
    {
        // Closes the panel when the last port disappears, but only after a write has completed
        // since ShowPanel.
        if (IsVisible() && USBHubManager.comToInterfaces.Count == 0 && isConfigured)
        {
            HidePanel();
        }

        InstantiateDeviceEntries();

        UpdateUIFromConfig();

        // Unlike InitializeFields, these follow the selection count, which after the rebuild above
        // includes every new device.
        connectDeviceLabel.SetActive(selectedHubDevices.Count == 0);
        connectedDevicesContainer.SetActive(selectedHubDevices.Count != 0);

        UpdateMenuButtons();
    }

    private void HubInterface_onDataLoaded(object sender, EventArgs e)
    {
        UpdateUIFromConfig();

        UpdateMenuButtons();
    }

    private void Entry_onSelectedChanged(object sender, EventArgs<bool> e)
    {
        // The sender must be a USBDeviceEntry; after the toggle, the form is redrawn from the new
        // first selection.
        var hubInterface = (sender as USBDeviceEntry).hubInterface;
        if (e.value)
        {
            AddSelectedDevice(hubInterface);
        }
        else
        {
            RemoveSelectedDevice(hubInterface);
        }

        UpdateUIFromConfig();
        UpdateMenuButtons();
    }

    /// <summary>
    /// Returns true as soon as one interface is connected with a config that is not broken, and
    /// false when there are no interfaces.
    /// </summary>
    bool HasValidSelectedDevices()
    {
        foreach (var item in USBHubManager.comToInterfaces.Values)
        {
            if (item.isConnected && !item.HasBrokenConfig())
            {
                return true;
            }
        }

        return false;
    }

    void ShowError(string code, string title, string description, string supportURL)
    {
        errorContainer.SetActive(true);

        errorCode.text = code;
        errorTitle.text = title;
        errorDescription.text = description;
        errorLink.url = supportURL;
        // The support link shows only when a URL is given.
        errorLink.gameObject.SetActive(!string.IsNullOrEmpty(supportURL));
    }

    public void UpdateServerIP(string ip)
    {
        receiverIPInputField.text = ip;
    }

    [Button("Show Panel")]
    public override void ShowPanel()
    {
        Debug.Log("Usb interface panel toggled on");

        panel.PanelVisibility = true;

        // Each opening resets the status and the configured flag, rebuilds the rows and returns to
        // the choice screen.
        status = 0;

        isConfigured = false;
        InstantiateDeviceEntries();
        ShowApplySettings();

        UpdateMenuButtons();
    }

    [Button("Hide Panel")]
    public override void HidePanel()
    {
        panel.PanelVisibility = false;
    }

    public void UploadConfiguration()
    {
        // Hides the previous error before a new attempt.
        errorContainer.SetActive(false);

        var config = CreateConfigFromUI();
        // The settings are copied for reuse before the write, so they are kept whatever status the
        // write returns.
        lastWifiSettings.CopyFrom(config);

        // The lambda's status parameter shadows the field, which is why the field is set as
        // this.status.
        USBHubManager.TryWrite(selectedHubDevices, config, status =>
        {
            isConfigured = true;
            this.status = status;
            Debug.Log($"Got status {status}");

            if (status != 0)
            {
                UsbErrors.ErrorInfo errorInfo = UsbErrors.ToUsbErrorInfo(status);
                // The code is shown as four uppercase hex digits, so status 258 reads "0102".
                ShowError(status.ToString("X4"), errorInfo.Title, errorInfo.Description, errorInfo.Url);
            }

        });
    }

    public void ShowUpgradePanel()
    {
        FirmwareUpdateModal.I.ShowPanel();
    }

    public int GetStatus()
    {
        return status;
    }


    public static bool IsVisible()
    {
        // Reports the GameObject's own active flag, not panel visibility, and false before any
        // instance has woken.
        if (I == null)
            return false;

        return I.gameObject.activeSelf;
    }

    public void SetPortFromStudioSettings()
    {
        // Reads the studio forward port setting as an int and casts it to uint for both the field
        // and the shared variable.
        var port = (uint)GetSetting<int>(SolutionSettingsManager.Setting.studio_forward_port);
        receiverPortInputField.text = port.ToString();
        receiverPortVariable.Value = port;
    }

    public void SetSSID(Jalvorix.Smartsuit.Usb.HubConfiguration.USB_scan_info_t wifiScan)
    {
        ssidInputField.text = wifiScan.ssid;
    }

    public void ShowApplyNewSettings()
    {
        wifiApplySettingsPanel.gameObject.SetActive(false);
        wifiSettingsPanel.SetActive(true);
    }

    public void ShowReuseSettings()
    {
        wifiApplySettingsPanel.gameObject.SetActive(false);
        wifiSettingsPanel.SetActive(true);
        // Loads the stored settings into the form and uploads at once; the upload reads the form
        // back, so per-device fields follow the form's rules for the current selection.
        UpdateUIFromConfig(lastWifiSettings);
        UploadConfiguration();
    }

    public void ShowApplySettings()
    {
        wifiApplySettingsPanel.gameObject.SetActive(true);
        wifiSettingsPanel.SetActive(false);
    }

    public void AddSelectedDevice(HubInterface hubInterface)
    {
        // Duplicates are ignored, so the selection holds each interface at most once.
        if (!selectedHubDevices.Contains(hubInterface))
        {
            selectedHubDevices.Add(hubInterface);
        }
    }

    public void RemoveSelectedDevice(HubInterface hubInterface)
    {
        // Does nothing if the interface was not selected.
        if (selectedHubDevices.Contains(hubInterface))
        {
            selectedHubDevices.Remove(hubInterface);
        }

    }

    private static void PopulateDropDown<T>(Dropdown dropdown) where T : Enum
    {
        var valueNames = new List<string>();
        // Option names come in Enum.GetValues order, which is sorted by numeric value.
        foreach (T val in Enum.GetValues(typeof(T)))
            valueNames.Add(val.ToString());
        PopulateDropDown(dropdown, valueNames);
    }

    private static void PopulateDropDown(Dropdown dropdown, IEnumerable<string> data)
    {
        // Existing options are cleared first, so repeated calls replace the list instead of
        // appending to it.
        dropdown.options.Clear();
        var items = new List<Dropdown.OptionData>();
        foreach (var item in data)
        {
            items.Add(new Dropdown.OptionData(item));
        }
        dropdown.AddOptions(items);
    }
}
