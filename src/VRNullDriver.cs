/*
 * Switches SteamVR between its normal drivers and its null driver by editing two JSON settings
 * files under the Steam folder, following the _useNullDriver flag. Install sets
 * activateMultipleDrivers and forcedDriver in steamvr.vrsettings and enables driver_null, backing
 * each file up first with an _original suffix; revert restores those backups and strips the two
 * keys. Both clear _vpStarted during the edits and set it back after 200 ms if it was set and the
 * license check passes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Valve.VR;

public class VRNullDriver : MonoBehaviour
{
    [SerializeField] private CompareLicenseGenericInt _vpLicenseComparer;
    
    private string _vrSettingsPath;
    private string _nullSettingsPath;

    private bool skipNullRevert;
    
    /// <summary>
    /// Cleared during file edits and set back afterwards.
    /// </summary>
    [FormerlySerializedAs("vpStarted")] [SerializeField] private BoolVariable _vpStarted;

    /// <summary>
    /// Suffix for backups, which are written once and never deleted, so they keep the first
    /// pre-install contents.
    /// </summary>
    const string BackupExtension = "_original";
    
    [SerializeField] private BoolVariable _useNullDriver;
    
    private void Start()
    {
        // Seeded from disk before the listener is added, so this assignment does not reach the
        // listener below.
        _useNullDriver.Value = IsNullDriverInstalled();
        _useNullDriver.OnChange.AddListener(async (value) =>
        {
            if (value)
            {
                var res = await InstallNullDriver();

                if (!res)
                {
                    var finalString = "Failed to install Null Driver.\nPlease ensure that SteamVR is installed.";

                    var options = new NotificationOptions(finalString,
                        5f, false, null, NotificationType.ALERT);
                        
                    NotificationManager.I.ShowNotification(options);

                    // The false branch below consumes this flag, skipping RevertNullDriver for the
                    // reset made after a failed install.
                    skipNullRevert = true;
                    _useNullDriver.Value = false;
                }
            }
            else
            {
                if (skipNullRevert)
                {
                    skipNullRevert = false;
                }
                else
                {
                    RevertNullDriver();
                }

            }

        });
    }
    

    /// <summary>
    /// Context-menu entries for running the check, install and revert by hand.
    /// </summary>
    [ContextMenu("CheckNullDriver")]
    private void CheckNullDriver()
    {
        Debug.Log($"IsNullDriverInstalled: {IsNullDriverInstalled()}");
    }

    [ContextMenu("TryInstallNullDriver")]
    private void TryInstallNullDriver()
    {
        Debug.Log($"InstallNullDriver: {InstallNullDriver()}");
    }

    [ContextMenu("TryRevertNullDriver")]
    private void TryRevertNullDriver()
    {
        Debug.Log($"RevertNullDriver: {RevertNullDriver()}");
    }

    /// <summary>
    /// Fills both paths and returns true only if the Steam folder and the null driver's
    /// default.vrsettings exist; a missing steamvr.vrsettings is only logged, and any exception
    /// gives false.
    /// </summary>
    private bool FindJsonPaths()
    {
        try
        {
            var steamPath = CrossPlatform.SteamPath();

            // Paths are built with backslash separators from CrossPlatform.SteamPath.
            _vrSettingsPath = $"{steamPath}\\config\\steamvr.vrsettings";
            _nullSettingsPath = $"{steamPath}\\steamapps\\common\\SteamVR\\drivers\\null\\resources\\settings\\default.vrsettings";
            
            if (!Directory.Exists(steamPath))
            {
                Debug.LogWarning($"Steam folder not found at: {steamPath}");
                return false;
            }

            if (!File.Exists(_vrSettingsPath))
            {
                Debug.LogWarning($"File not found at: {_vrSettingsPath}");
            }

            if (!File.Exists(_nullSettingsPath))
            {
                Debug.LogWarning($"File not found at: {_nullSettingsPath}");
                //in case user didnt install null driver yet, gracefuly ignore it
                return false;
            }

            return true;
        }
        catch (Exception exeception)
        {
            Debug.LogException(exeception);
        }

        return false;
    }


    /// <summary>
    /// True only if steamvr.vrsettings has activateMultipleDrivers true and forcedDriver exactly
    /// "null", and the null driver file has driver_null.enable true; missing keys, unreadable files
    /// or bad JSON all give false.
    /// </summary>
    public bool IsNullDriverInstalled()
    {
        if (!FindJsonPaths() ||
            !File.Exists(_vrSettingsPath))
        {
            return false;
        }

        try
        {
            var steamJson = JObject.Parse(File.ReadAllText(_vrSettingsPath));

            if (steamJson["steamvr"]?["activateMultipleDrivers"]?.ToObject<bool>() != true)
            {
                Debug.LogWarning("activateMultipleDrivers missing or false");
                return false;
            }

            var forceDriver = steamJson["steamvr"]?["forcedDriver"]?.ToObject<string>() ?? "";

            if (forceDriver != "null")
            {
                Debug.LogWarning("forcedDriver missing or not 'null'");
                return false;
            }

            var nullJson = JObject.Parse(File.ReadAllText(_nullSettingsPath));

            if (nullJson["driver_null"]?["enable"]?.ToObject<bool>() != true)
            {
                Debug.LogWarning("driver_null[enable] missing or false");
                return false;
            }

            return true;
        }
        catch (Exception exeception)
        {
            Debug.LogException(exeception);
        }

        return false;
    }

    /// <summary>
    /// Overwrites the file at path with the object indented by one tab per level.
    /// </summary>
    private void WriteJson(JObject json, string path)
    {
        using (StreamWriter sw = File.CreateText(path))
        using (JsonTextWriter writer = new JsonTextWriter(sw))
        {
            writer.Formatting = Newtonsoft.Json.Formatting.Indented;
            writer.IndentChar = '\t';
            writer.Indentation = 1;
            json.WriteTo(writer);
        }
    }
    
    /// <summary>
    /// Returns false when the path check fails or any step throws; true after both files are
    /// written.
    /// </summary>
    public async Task<bool> InstallNullDriver()
    {
        if (!FindJsonPaths())
        {
            return false;
        }

        // Remembered so the flag is only set back if it was set before.
        var steamVrDidRun = _vpStarted.Value;
        
        try
        {
            if (steamVrDidRun)
                _vpStarted.Value = false;
            
            JObject steamJson;
            
            try
            {
                steamJson = JObject.Parse(File.ReadAllText(_vrSettingsPath));
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogWarning("Failed to parse vrSettings file. Most likely missing or not a JSON");
                // The written file then holds only the keys set below.
                steamJson = new JObject();
            }
            
            if (!steamJson.ContainsKey("steamvr"))
            {
                steamJson["steamvr"] = new JObject();
            }
            
            steamJson["steamvr"]["activateMultipleDrivers"] = true;
            steamJson["steamvr"]["forcedDriver"] = "null";

            var backupPath = _vrSettingsPath + BackupExtension;
        
            // Backs up only when there is a file and no earlier backup, so repeated installs keep
            // the first original.
            if (File.Exists(_vrSettingsPath) && !File.Exists(backupPath))
            {
                File.Copy(_vrSettingsPath, backupPath);
            }
        
            WriteJson(steamJson, _vrSettingsPath);

            // Not guarded like the first parse: a failure here reaches the outer catch after
            // steamvr.vrsettings was already rewritten.
            var nullJson = JObject.Parse(File.ReadAllText(_nullSettingsPath));

            if (!nullJson.ContainsKey("driver_null"))
            {
                nullJson["driver_null"] = new JObject();
            }
            
            nullJson["driver_null"]["enable"] = true;
            
            nullJson["driver_null"]["windowWidth"] = 1;
            nullJson["driver_null"]["windowHeight"] = 1;
            
            backupPath = _nullSettingsPath + BackupExtension;
        
            // No existence check on the source is needed because FindJsonPaths already required
            // this file.
            if (!File.Exists(backupPath))
            {
                File.Copy(_nullSettingsPath, backupPath);
            }

            WriteJson(nullJson, _nullSettingsPath);

            // Waits 200 ms before setting the flag back; if the license check fails, it stays
            // false.
            if (steamVrDidRun && _vpLicenseComparer.Pass())
            {
                await Task.Delay(200);
                _vpStarted.Value = true;
            }
            
            return true;
        }

        catch (Exception exeception)
        {
            Debug.LogException(exeception);
            
            // Sets the flag back the same way on failure, so an error does not leave it cleared.
            if (steamVrDidRun && _vpLicenseComparer.Pass())
            {
                await Task.Delay(200);
                _vpStarted.Value = true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Returns true only when both backups existed and were copied back; the steamvr keys are
    /// stripped even without a backup. Copy and write errors are not caught here and fault the
    /// returned task.
    /// </summary>
    public async Task<bool> RevertNullDriver()
    {
        if (!FindJsonPaths())
        {
            return false;
        }

        var restartVPAfter = _vpStarted.Value;
        var didRevertFiles = false;

        if (restartVPAfter)
            _vpStarted.Value = false;
        
        var backupPath = _vrSettingsPath + BackupExtension;

        // The backup overwrites the live file and is itself kept in place.
        if (File.Exists(backupPath))
        {
            File.Copy(backupPath, _vrSettingsPath, true);
            didRevertFiles = true;
        }
        
        JObject steamJson;
        
        try
        {
            steamJson = JObject.Parse(File.ReadAllText(_vrSettingsPath));
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            Debug.LogWarning("Failed to parse vrSettings file. Most likely missing or not a JSON");
            steamJson = new JObject();
        }
        
        // A missing section is created empty, so the written file still has a steamvr object.
        if (!steamJson.ContainsKey("steamvr"))
        {
            steamJson["steamvr"] = new JObject();
        }
        else
        {
            //delete values, but leave user created stuff
            var steamVR = (JObject)steamJson["steamvr"];

            if (steamVR.ContainsKey("activateMultipleDrivers"))
            {
                steamVR.Remove("activateMultipleDrivers");
            }

            if (steamVR.ContainsKey("forcedDriver"))
            {
                steamVR.Remove("forcedDriver");
            }
        }

        WriteJson(steamJson, _vrSettingsPath);
        
        backupPath = _nullSettingsPath + BackupExtension;

        if (File.Exists(backupPath))
        {
            File.Copy(backupPath, _nullSettingsPath, true);
        }
        else
        {
            // A missing null-driver backup reports false even if the first file was restored.
            didRevertFiles = false;
        }

        if (restartVPAfter && _vpLicenseComparer.Pass())
        {
            await Task.Delay(200);
            _vpStarted.Value = true;
        }
            
        return didRevertFiles;
    }
}
