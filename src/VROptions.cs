using System.Collections;
using UnityEngine;
using UnityEngine.XR;

public class VROptions : MonoBehaviour
{
	public string status;
	public Camera VRcamera;
	public TrackingSpaceType spaceType = TrackingSpaceType.RoomScale;
	public static VROptions I;

    private void Start()
    {
	    var res = XRDevice.SetTrackingSpaceType(spaceType);
		Debug.Log("TrackingSpaceType " + res);
	    I = this;
    }

    public void Update()
	{
		status = XRSettings.loadedDeviceName;
	}

	[ContextMenu("Start Oculus")]
	public void StartOculus()
	{
		StartCoroutine(LoadDevice("Oculus"));
	}

	[ContextMenu("Start OpenVR")]
	public void StartOpenVR()
	{
		// The coroutine runs up to its first yield at once, so XR and SteamVR are switched on here
		// before it resumes next frame.
		StartCoroutine(LoadDevice("OpenVR"));
		
		XRSettings.enabled = true;
		SteamVR.enabled = true;
    }

    [ContextMenu("StopVR")]
    public void StopVR()
    {
	    SteamVR.enabled = false;
	    XRSettings.enabled = false;
	    VRcamera.enabled = false;
    }

    public static bool OpenVREnabled
    {
	    get => XRSettings.loadedDeviceName == "OpenVR" && SteamVR.enabled;
	    
	    set
	    {
		    Debug.Log("OpenVR " + value);
		    
		    if (value)
		    {
			    I.StartOpenVR();
		    }
		    else
		    {
			    I.StopVR();
		    }
	    }
	}

    IEnumerator LoadDevice(string newDevice)
	{
		Debug.Log("Trying to start " + newDevice + "...");
		VRcamera.enabled = true;
		XRSettings.LoadDeviceByName(newDevice);
		// The device switch takes effect at the end of the frame, so enabling XR waits one frame.
		yield return null;
		XRSettings.enabled = true;
		Debug.Log(newDevice + " was attempted to start.");
		
		var res = XRDevice.SetTrackingSpaceType(spaceType);
		Debug.Log("TrackingSpaceType " + res);
		
		SteamVR.enabled = true;
	}
}
