/*
 * Shows the SteamVR room boundary as a line and a filled mesh. Both renderers start hidden. On
 * enable, the outline is built at once if SteamVR is running; otherwise one retry follows ten
 * seconds later, and the outline stays hidden if SteamVR is still not running then.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class VirtualOutline : MonoBehaviour 
{
    LineRenderer lr;
    MeshFilter mf;
    MeshRenderer mr;

	// Use this for initialization
	void Awake () 
    {
        lr = this.GetComponentPerformance<LineRenderer>();
        mf = this.GetComponentPerformance<MeshFilter>();
        mr = this.GetComponentPerformance<MeshRenderer>();

        lr.enabled = false;
        mr.enabled = false;
	}

    private void OnEnable()
    {
        if (SteamVR.enabled)
        {
            UpdateFloor();
        }
        else
        {
            Debug.Log("SteamVR.enabled " + SteamVR.enabled);
            // Invoke finds UpdateFloor by its name, so renaming the method breaks the retry.
            Invoke("UpdateFloor", 10f);
        }
    }

    void UpdateFloor()
    {
        if (SteamVR.enabled)
        {
            Vector3[] outLine = VRRoomSetup.GetRoomOutLine();

            lr.positionCount = outLine.Length;
            lr.SetPositions(outLine);
            lr.enabled = true;

            if (mf)
            {
                // The fill needs a MeshFilter; without one, only the line is shown.
                Mesh polyMesh = PolygonTester.Polygon(outLine);
                mf.sharedMesh = polyMesh;

                if (mr)
                {
                    mr.enabled = true;
                }
            }
        }
    }
}
