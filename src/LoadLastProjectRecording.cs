/*
 * Restores the last session's solution and recording on startup and records new ones as they load.
 * Once the UI reports it is fully loaded, LateUpdate acts once: it captures the camera transform,
 * subscribes to file loads and, if autoload is enabled, starts Execute. OnSolutionLoaded and
 * OnFileLoaded write the settings that Execute reads in a later session, and OnDestroy writes the
 * captured camera transform.
 */
using System;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using FenroVik;
using Studio.Scripts.Definitions;
using UnityEngine.Scripting;
using UnityEngine;
using UnityEngine.Serialization;
using System.Threading.Tasks;

public class LoadLastProjectRecording : StudioBehavior
{
    public SolutionReference currentSolution;
    public StudioSettingsReference settings;

    // Loaded last project is only called when performance is complete, wait in update for now...>_
    private bool processed;
    
    /// <summary>
    /// Camera position and rotation, serialized to JSON under studio_last_camera_transform.
    /// </summary>
    struct CameraTransform
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    private CameraTransform lastCameraTrans;
    
    private void LateUpdate()
    {
        // processed makes this block run once; until UI_Loader.FullyLoaded is true it keeps
        // waiting frame after frame.
        if (!processed && UI_Loader.FullyLoaded)
        {
            if (!processed)
            {
                lastCameraTrans = new CameraTransform()
                {
                    position = CameraNavigation.I.transform.position,
                    rotation = CameraNavigation.I.transform.rotation
                };
            }
            processed = true;
            RawPlayback.OnFileLoaded += OnFileLoaded;
            
            if (SolutionSettingsManager.HasSpecialSetting(SolutionSettingsManager.Setting.studio_autoload_last_project))
            {
                Execute();
            }
        }
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        
        // The saved camera is lastCameraTrans, taken when loading finished or set by SetCamera,
        // not the camera's pose at destruction.
        RawPlayback.OnFileLoaded -= OnFileLoaded;
        
        // save last camera
        SetSetting(SolutionSettingsManager.Setting.studio_last_camera_transform, StudioSerializerUtility.ToJson(lastCameraTrans));
    }

    private void SetCamera()
    {
        var camera = GetSetting<string>(SolutionSettingsManager.Setting.studio_last_camera_transform);

        // A stored value that does not pass LooksLikeValidToMe leaves the camera and
        // lastCameraTrans unchanged.
        if (StudioSerializerUtility.LooksLikeValidToMe(camera))
        {
            lastCameraTrans = StudioSerializerUtility.FromJSon<CameraTransform>(camera);
            CameraNavigation.I.transform.position = lastCameraTrans.position;
            CameraNavigation.I.transform.rotation = lastCameraTrans.rotation;
        }
    }

    /// <summary>
    /// Runs without LateUpdate waiting on it. After a one-second delay, the listed solution whose
    /// path string equals the saved one becomes current, and then the saved recording, if any, is
    /// loaded.
    /// </summary>
    private async void Execute()
    {
        // wait for things to settle
        await Task.Delay(1000);
        
        // Load the last project process
        Debug.LogError("Should load last project recording is executing");
        var path = GetSetting<string>(SolutionSettingsManager.Setting.studio_last_project);
        var recordingPath = GetSetting<string>(SolutionSettingsManager.Setting.studio_last_recording);

        // An empty path, a directory missing on disk, or a path not listed among the settings'
        // solutions loads nothing.
        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
        {
            Solution found = null;
            foreach (var sol in settings.Value.solutions)
            {
                if (sol.path == path)
                {
                    found = sol;
                    break;
                }
            }

            if (found != null)
            {
                Debug.LogError("Autoloading : " + found.path);
                currentSolution.Value = found;

                if (!string.IsNullOrEmpty(recordingPath))
                {
                    Debug.LogError("Autoload : " + recordingPath);
                    RawPlayback.LoadPlayback(RecInfo.Load(recordingPath), true);
                }
            }
        }
    }
    
    public void OnSolutionLoaded(Solution sol)
    {
        SetSetting(SolutionSettingsManager.Setting.studio_last_project, sol.path);
    }

    /// <summary>
    /// Needs RawPlayback.currentRecording to be set when OnFileLoaded fires.
    /// </summary>
    public void OnFileLoaded()
    {
        SetSetting(SolutionSettingsManager.Setting.studio_last_recording, RawPlayback.currentRecording.fullpath);
    }
}
