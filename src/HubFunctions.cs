/*
 * Runs USB hub maintenance actions (firmware uploads, radio region read and write, serial writes
 * and log reads) through USBHubManager, and reports each one's progress in the shared _status
 * string. Every firmware method funnels into Upgrade<T>, where T picks the upgrade routine and the
 * path field picks the file under the streaming "Studio" folder. The public methods are async void
 * and take no arguments, so callers cannot await them; each returns at its first await and
 * finishes later.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using Debug = UnityEngine.Debug;

[CreateAssetMenu(order = 100, fileName = "HubFunctions.asset", menuName = "Studio/Backend/Hub Functions")]
public class HubFunctions : ScriptableObject
{
    [SerializeField] private StringReference _key;
    [SerializeField] private StringReference _serialNumber;
    [SerializeField] private StringReference _status;
    [SerializeField] private StringReference _hubFirmwarePath;
    [SerializeField] private StringReference _sensorFirmwarePath;
    [SerializeField] private StringReference _redPineFirmwarePath;
    [SerializeField] private StringReference _bootloaderUpgraderPath;
    [SerializeField] private StringReference _bootloaderPath;
    [SerializeField] private IntReference _redpineRegion;
    public StringReference comname;

    public StudioStringData coms;
    /// <summary>
    /// Path fields are passed straight in, converting implicitly from StringReference to their
    /// string value.
    /// </summary>
    private static string FirmwarePath(string filename) =>  CrossPlatform.PathStreaming("Studio", filename);

    private async Task Upgrade<T>(string path) where T : USBFunctionBase
    {
        // With no entries in coms, comname keeps whatever value it already held.
        if (coms.Data.Count > 0)
        {
            comname.Value = coms.Data[0].AsValue();
        }
        
        _status.Value = "Upgrading";
        int err = await USBHubManager.TryFirmwareUpgrade<T>(FirmwarePath(path));
        // A nonzero code is shown in decimal and hex, so 255 becomes "Failed... 255 FF".
        _status.Value = err == 0 ? "Done!" : $"Failed... {err} {err:X}";
    }

    [UsedImplicitly]
    public async void UpgradeHubFirmware() =>
        await Upgrade<USBFunctionUpgradeHub>(_hubFirmwarePath);

    [UsedImplicitly]
    public async void UpgradeSensorFirmware() =>
        await Upgrade<USBFunctionUpgradeSensors>(_sensorFirmwarePath);

    [UsedImplicitly]
    public async void UpgradeModulesFirmware() =>
        await Upgrade<USBFunctionUpgradeRedpine>(_redPineFirmwarePath);

    [UsedImplicitly]
    public async void UpgradeBootUpgrader() =>
       await Upgrade<USBFunctionUpgradeRedpine>(_bootloaderUpgraderPath);

    [UsedImplicitly]
    public async void UpgradeBootloader() =>
        await Upgrade<USBFunctionUpgradeRedpine>(_bootloaderPath);

    [UsedImplicitly]
    public async void UpgradeSensorFirmwareFromBoot() =>
        await Upgrade<USBFunctionUpgradeSensorsFromBoot>(_sensorFirmwarePath);

    [UsedImplicitly]
    public async void GetRedpineRegion()
    {
        _status.Value = "Getting redpine...";
        _redpineRegion.Value = (int)await USBHubManager.GetRedpineRegion();
        _status.Value = "Done";
    }

    [UsedImplicitly]
    public async void SetRedpineRegion()
    {
        _status.Value = "Setting redpine...";
        // The requested region is captured before writing, then compared with a fresh read-back:
        // setting 3 and reading 3 gives "Done!", anything else gives "May have failed".
        int expected = _redpineRegion.Value;
        await USBHubManager.SetRedpineRegion((HubConfiguration.RedpineRegion) _redpineRegion.Value);
        _redpineRegion.Value = (int)await USBHubManager.GetRedpineRegion();
        _status.Value = expected == _redpineRegion.Value ? "Done!" : "May have failed";
    }
    
    public async void UpdateSerial()
    {
        _status.Value = "setting serial..";
        var status = await USBHubManager.TryWriteSerialAsync(_key, _serialNumber);
        // The TryGet call is awaited after the write and before the result is reported, and its
        // own result is discarded.
        await USBHubManager.TryGet(null);
        _status.Value = status == 0 ? "Done!" : $"Failed... {status} {status:X}";
    }
    
    public async void ReadLogFile()
    {
        _status.Value = "Reading log file";
        var logFileData = await USBHubManager.GetHubLog();
        Debug.Log("Got back : " + logFileData.data);
    }
}
