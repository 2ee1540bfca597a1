/*
 * Provides the studio's version strings, firmware versions read lazily from streaming files, and a
 * window title that follows the current solution, playback and recording. SmartsuitStudioVersion
 * reads each value at most once and caches it in static fields. StudioWindowsExtensions rebuilds
 * its title from those versions and its scene references whenever recording, playback or solution
 * state changes. It also nudges the window while it sits unfocused.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class FullVersion
{
    public string version;
    public HubVersion simpleVersion;
}

public static class SmartsuitStudioVersion
{
    private static string _BuildNumber = "undefined";
    public const string prefix = "";

    public static string SuffixLabel = "r";

    public const int MajorRevision = 1;
    public const int MinorRevision = 20;
    public const int PatchRevision = 5;
    /// <summary>
    /// Uses only the first character of SuffixLabel, so that label must not be empty.
    /// </summary>
    public static HubVersion SimpleVersion { get; } = new HubVersion((byte)MajorRevision, (byte)MinorRevision, (byte)PatchRevision, SuffixLabel[0]);


    /// <summary>
    /// With the constants above and no build file, this yields 1.20.5r(localbuild).
    /// </summary>
    public static string Version => $"{prefix}{MajorRevision}.{MinorRevision}.{PatchRevision}{SuffixLabel}({BuildNumber})";

    public static string ShortVersion => $"{prefix}{MajorRevision}.{MinorRevision}.{PatchRevision}{SuffixLabel}";

    static int _insideJob = -1;

    public static bool InsideJob =>SolutionSettingsManager.HasSpecialSetting(SolutionSettingsManager.Setting.studio_internal);
        


    public static string BuildNumber
	{
		get
		{
			// The sentinel makes the lookup run once; every branch replaces it, so later calls
			// return the cached value.
			if (_BuildNumber == "undefined")
			{
				TextAsset asset = Resources.Load<TextAsset>("UnityCloudBuildManifest.json");
				TextAsset version = Resources.Load<TextAsset>("git_studio_version");
				Debug.Log("local version : " + (version != null));

				if (asset)
				{
					var dic = MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>;

					// The cloud build manifest takes priority over the git version file when both
					// are present.
					_BuildNumber = dic["buildNumber"].ToString();

				}
				else
				if (version)
				{
					_BuildNumber = version.text;
				}
				else
				{
					_BuildNumber = "localbuild";
				}

			}
			return _BuildNumber;
		}

	}

    static uint _firmwareVersion = 0;

    static bool readFirmwareVersion = false;

    public static uint SmartSuitFirmwareVesion
    {
        get
        {
            if (!readFirmwareVersion)
            {
                // The flag is set before the read, so the file is read at most once and the cached
                // value, still 0 if the read never assigned it, is returned afterwards.
                readFirmwareVersion = true;
                _firmwareVersion =  HubConfiguration.GetFirmwareVersion(CrossPlatform.PathStreaming("Studio", "hub_firmware.sfh"));
            }
            return _firmwareVersion;
        }
    }

    static uint _glovesFirmwareVersion = 0;
    static bool readGlovesFirmwareVersion = false;

	public static uint SmartGlovesFirmwareVesion
	{
		get
		{
			if (!readGlovesFirmwareVersion)
			{
				readGlovesFirmwareVersion = true;
				_glovesFirmwareVersion = HubConfiguration.GetFirmwareVersion(CrossPlatform.PathStreaming("Studio", "gloves_firmware.sfh"));
			}
			return _glovesFirmwareVersion;
		}
	}

	static uint _bootloaderVersion = 0;

    static bool readBootloaderVersion = false;

    public static uint BootloaderVersion
    {
        get
        {
            if (!readBootloaderVersion)
            {
                readBootloaderVersion = true;
                _bootloaderVersion = HubConfiguration.GetFirmwareVersion(CrossPlatform.PathStreaming("Studio", "hub_bootloader.sbh"));
            }
            return _bootloaderVersion;
        }
    }

    static uint _firmwareSensorVersion = 0;

    static bool readFirmwareSensorVersion = false;

    public static uint FirmwareSensorVersion
    {
        get
        {
            if (!readFirmwareSensorVersion)
            {
                readFirmwareSensorVersion = true;
                _firmwareSensorVersion = HubConfiguration.GetFirmwareVersion(CrossPlatform.PathStreaming("Studio", "sensor_firmware.sfs"));
            }
            return _firmwareSensorVersion;
        }
    }

    [System.Serializable]
	class CloudManifest
	{

	}
}




/// <summary>
/// Windows extensions for studio - fixing windows title
/// </summary>
public class StudioWindowsExtensions : WindowsExtensions
{

    public BoolReference isRecording;
    public RecInfoReference activeRecording;
    public SolutionReference currentSolution;

    new protected void Start()
    {
        base.Start();

        // Windows title disabled for e2e testing in the Editor. Title is managed by FixTitle() instead.
        if (Application.isEditor) return;

        ChangeWindowTitle("Jalvorix Studio Legacy");
        StartCoroutine(GrabSolutionManager());
        FixTitle();
    }

    System.Collections.IEnumerator GrabSolutionManager()
    {
        // Waits frame by frame for the solution manager, at least one playback and the recorder
        // before subscribing and refreshing the title, since FixTitle reads their state.
        while (!SolutionManager.I)
            yield return null;
        while (RawPlayback.playbacks.Count == 0)
            yield return null;
        RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
        RawPlayback.OnFileUnload += RawPlayback_OnFileUnload;

        while (!SuitDataRecorder.I)
            yield return null;

        FixTitle();
    }

    public void OnEndRecording()
    {
        FixTitle();
    }

    public void OnStartRecording()
    {
        FixTitle();
    }

    private void RawPlayback_OnFileUnload()
    {
        FixTitle();
    }

    private void RawPlayback_OnFileLoaded()
    {
        FixTitle();
    }

    public void OnSelectSolution(Solution solution)
    {
        FixTitle();
    }

    public void FixTitle()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Example result: Jalvorix Studio Legacy 1.20.5r(localbuild) - MySolution - take1
        // recording, where each suffix appears only when its state is set.
        sb.Append("Jalvorix Studio Legacy ").Append(SmartsuitStudioVersion.Version);
        if (currentSolution.Value != null)
        {
            sb.Append(" - ").Append(currentSolution.Value.name);
        }
        if (RawPlayback.currentRecording != null)
        {
            sb.Append(" - ").Append(RawPlayback.currentRecording.filename).Append(" playback");
        }
        if (isRecording.Value)
        {
            // activeRecording is read whenever isRecording is true, so it needs a value at that
            // point.
            sb.Append(" - ").Append(activeRecording.Value.filename).Append(" recording");
        }
        ChangeWindowTitle(sb.ToString());
    }

    private Vector3 previousMousePos;
    private float timeIdleMouse = 0;
    private int keptAlive = 0;

	new protected void Update()
	{
        base.Update();
		if (!Application.isFocused)
		{
			timeIdleMouse += Time.deltaTime;
			// keptAlive steps from 0 to 1 to 2, so KeepWindowAlive runs once after 6 idle seconds
			// and once more after 16, then not again until the mouse moves or focus returns.
			if (timeIdleMouse > 6 && keptAlive == 0)
            {
				KeepWindowAlive();
                keptAlive = 1;
			}
            if (timeIdleMouse > 16 && keptAlive == 1)
            {
                KeepWindowAlive();
                keptAlive = 2;
            }
			// Any mouse movement, even while unfocused, restarts the idle count.
			if (previousMousePos != Input.mousePosition)
			{
				previousMousePos = Input.mousePosition;
				timeIdleMouse = 0;
                keptAlive = 0;
			}
		}
		else
		{
			timeIdleMouse = 0;
            keptAlive = 0;
		}
    }
}
