/*
 * Each LateUpdate moves this object toward the average center of gravity of all visible live and
 * playback actors, flattened to ground height and shifted by offset. Findmiddle does both the
 * averaging and the move in one pass.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class FollowActorsCenter : MonoBehaviour
{
    public Vector3 offset;
    public float smooth;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Findmiddle();
        
    }

    void Findmiddle()
    {

        Vector3 pos = Vector3.zero;
        int count = 0;
        float mindist = 0;

        foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors)
        {
            if (actor.actorVisible)
            {
                count++;
                Vector3 apos = actor.CenterOfGravity();
                pos += apos;
                mindist = Mathf.Max(mindist, Vector3.Distance(transform.position, apos));
            }
        }


        foreach (SmartsuitStudioActor actor in ActorsManager.I.playbackActors)
        {
            if (actor.actorVisible)
            { 
                count++;
                Vector3 apos = actor.CenterOfGravity();
                mindist = Mathf.Max(mindist, Vector3.Distance(transform.position, apos));
                pos += apos;
            }
        }

        // With no visible actors, pos stays zero, so the destination is just offset.
        if (count > 0) 
        {
            pos /= count;
            pos.y = 0;
        }

        // smooth works as a time constant: with smooth 0.5 and a 0.02 s frame, the lerp factor is
        // 2 × 0.02 = 0.04. A smooth of zero or less snaps at once.
        if (smooth > 0)
        {
            transform.position = Vector3.Lerp(transform.position, pos + offset, (1f/smooth) * Time.deltaTime);
        }
        else
        {
            transform.position = pos + offset;
        }
    }
}
