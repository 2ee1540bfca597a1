/*
 * Places props each frame. A prop whose first child is a VR tracker follows that tracker through
 * the offsets in its profile. An untracked prop still at the origin is laid out along a row from a
 * start point. TryGetTrackerIndex and GetTrackerIndex look trackers up by connection id, trying a
 * remembered index before a full scan.
 */
using System.Collections.Generic;
using NorreNix;
using static SSRInfo;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Jalvorix.Smartsuit.Studio;

public class VRpropPositions
{
    private DataSourceVr vrData;
    private DataSourceProp props;
    int[] trackerIndex;

    public VRpropPositions(DataSourceVr vrData, DataSourceProp props)
    {
        this.vrData = vrData;
        this.props = props;
        trackerIndex = new int[16];
    }

    public void UpdateProps(Vector3 propPositionOriginal, Vector3 propPositionOffset)
    {
        var propCount = 0;

        for (int index = 0; index < props.Data.Count; index++)
        {
            // Props without a profile are left untouched and do not count toward the layout row.
            if (props.Data[index].profile != null)
            {
                var vrEl =
                    props.Data[index].Children.DataList.FirstOrDefault()
                        ?.Element as VRTrackerHierarchy;

                if (vrEl != null)
                {

                    Vector3 vrTrackerWorldPosition = vrEl.position;
                    Quaternion vrTrackerWorldRotation = vrEl.rotation;

                    Quaternion vrTrackerOffsetRotation =
                        Quaternion.Inverse(Quaternion.Euler(props.Data[index].profile.trackerOffset.rotation));

                    // Undoes the tracker's mount offset to find the pivot, then applies the
                    // profile pivot. With identity rotations, a tracker at (0,1,0), an offset
                    // position of (0,0.1,0) and a pivot position of (0,0,0.2) give a pivot at
                    // (0,0.9,0) and a final position of (0,0.9,0.2).
                    Vector3 pivotPosition = vrTrackerWorldPosition - vrTrackerWorldRotation * vrTrackerOffsetRotation * props.Data[index].profile.trackerOffset.position;
                    Quaternion pivotRotation = vrTrackerWorldRotation * vrTrackerOffsetRotation;

                    Vector3 finalPosition = pivotPosition + pivotRotation * props.Data[index].profile.pivot.position;
                    Quaternion finalRotation = pivotRotation * Quaternion.Euler(props.Data[index].profile.pivot.rotation);

                    props.Data[index].position = finalPosition;
                    props.Data[index].rotation = finalRotation;
                }
                else
                {
                    if (props.Data[index].position.y == 0 && props.Data[index].position == Vector3.zero)
                    {
                        // propCount counts every untracked profiled prop, even ones already
                        // placed, so each keeps its slot. With an offset of (1,0,0), the third
                        // such prop goes to original + (2,0,0).
                        props.Data[index].position = propPositionOriginal + propPositionOffset * propCount;
                        props.Data[index].rotation = Quaternion.identity;
                    }
                    propCount++;
                }
            }
        }
    }

    private bool TryGetTrackerIndex(string uuid, ref int trackerIndex)
    {
        IReadOnlyList<VRTrackerHierarchy> trackers = vrData.Data;

        // The passed index is a hint clamped into range; if the tracker there has a different id,
        // a linear scan replaces it.
        int clamped = Mathf.Clamp(trackerIndex, 0, trackers.Count - 1);
        if (clamped >= 0 && trackers[clamped].connectionId == uuid)
        {
            trackerIndex = clamped;
            return true;
        }

        int idx = GetTrackerIndex(uuid);
        if (idx >= 0)
        {
            trackerIndex = idx;
            return true;
        }

        return false;
    }



    private int GetTrackerIndex(string uuid)
    {
        for (int i = 0; i < vrData.Data.Count; i++)
        {
            if (vrData.Data[i].connectionId == uuid)
            {
                return i;
            }
        }

        return -1;
    }
}
