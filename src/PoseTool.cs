/*
 * A test harness for PoseAsset. It captures this hierarchy into one of two assets on request,
 * restores either one, and each frame applies the first pose fully and then ping-pongs a blend
 * toward the second.
 */
using UnityEngine;

public class PoseTool : MonoBehaviour
{

    public PoseAsset pose;
    public PoseAsset pose2;

	void Start()
    {
	}
	
    /// <summary>
    /// Only n of 0 or 1 are handled, and other values do nothing.
    /// </summary>
    public void storepose(int n)
    {
        if (n == 0)
        {
            pose.StoreHiearchy(transform);
        }
        else if (n == 1)
        {
            pose2.StoreHiearchy(transform);

        }
    }

    public void recallpose(int n) //test app
    {
        var transforms = transform.GetComponentsInChildren<Transform>();

        if(n == 0)
            pose.setSelection(transforms);
        else if(n == 1)
        pose2.setSelection(transforms);
    }
   
	void Update()
    {
        // PingPong moves from 0 to 1 and back, a full cycle every 2 seconds.
        float blend = Mathf.PingPong(Time.time, 1);

        var transforms = transform.GetComponentsInChildren<Transform>();

        // The first pose is set fully each frame, so the second pose's blend is measured from it.
        // At 0 the first pose shows, and at 1 the second.
        pose.setSelection(transforms);
        pose2.setSelection(transforms, blend);
    }

    private void OnDrawGizmosSelected()
    {
        if (pose != null)
        {
            Gizmos.color = Color.green;
            // Anchors are stored as local positions, so they are moved into world space before
            // drawing.
            Gizmos.DrawWireSphere( transform.TransformPoint(pose.position), 0.02f);
        }
       
        if (pose2 != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.TransformPoint(pose2.position), 0.02f);
        }
    }
}
