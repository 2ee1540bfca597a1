/*
 * Requests the configured tracking space once at start and logs whether the request succeeded.
 * Every frame it then copies one XR node's local position and rotation onto this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class VRController : MonoBehaviour
{
    public XRNode handTrack;
    public TrackingSpaceType spaceType = TrackingSpaceType.RoomScale;

    void Start()
    {
        var success = XRDevice.SetTrackingSpaceType(spaceType);
        Debug.Log("TrackingSpaceType " + success);
    }

    // Update is called once per frame
    void Update()
    {
        List<XRNodeState> nodes = new List<XRNodeState>();
        InputTracking.GetNodeStates(nodes);
        var tracked = false;
        foreach (var node in nodes)
        {
            if (node.nodeType == handTrack)
            {
                // If several node states match, the last one decides.
                tracked = node.tracked;
            }
        }

        var localPosition = InputTracking.GetLocalPosition(handTrack);
        // When the node isn't reported as tracked, the height is mirrored: a reported y of 1.2 is
        // placed at -1.2.
        transform.localPosition = new Vector3(localPosition.x, tracked ? localPosition.y : -localPosition.y, localPosition.z);
        transform.localRotation = InputTracking.GetLocalRotation(handTrack);
    }
}
