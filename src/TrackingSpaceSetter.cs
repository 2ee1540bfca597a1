using UnityEngine;

/// <summary>
/// For use in setting the tracking space to a given position and orientation
/// </summary>
public class TrackingSpaceSetter : MonoBehaviour
{
	public Vector3 position;
	public Vector3 rotation;

    // Update is called once per frame
    void Update()
    {
        
    }

	private void FixedUpdate()
	{

	}

	/// <summary>
	/// ContextMenu entries run from the component's Inspector menu. This one centres on the origin
	/// with no rotation.
	/// </summary>
	[ContextMenu("ResetRoom")]
	void ResetRoom()
	{
		VRRoomSetup.CenterRoomAroundPosition(Vector3.zero, Quaternion.identity, 10, 10);
	}

	[ContextMenu("SetNow")]
	void Set()
	{
		// rotation is read as Euler angles in degrees. The trailing 10, 10 match ResetRoom.
		VRRoomSetup.CenterRoomAroundPosition(position, Quaternion.Euler(rotation), 10, 10);
	}
}
