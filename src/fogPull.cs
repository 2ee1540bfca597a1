/*
 * Before each render of its camera, pulls the fog range to follow the visible actors. findmiddle
 * averages their centers of gravity into target, which is then flattened and smooth-damped with a
 * 1.618 s smooth time. Fog start and end are the distance to that point plus start and end.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using System.Linq;

public class fogPull : MonoBehaviour
{
    public Vector3 target;
    public float start = 5f;
    public float end = 12f;
    
    Vector3 smoothtarget;
    Vector3 targetvelocity;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnPreRender()
    {
        findmiddle();
        target.y = 0;
        smoothtarget = Vector3.SmoothDamp(smoothtarget, target, ref targetvelocity, 1.618f);
        float dist =  Vector3.Distance(transform.position, smoothtarget);

        // Example: a smoothed distance of 3 with the default values gives fog from 8 to 15.
        RenderSettings.fogStartDistance = dist + start;
        RenderSettings.fogEndDistance = dist + end;
    }

    void findmiddle()
    {
        Vector3 pos = Vector3.zero;
        int count = 0;
        float mindist = 0;

        foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors)
        {
            if (actor.actorVisible)
            {
                Vector3 apos = actor.CenterOfGravity();
                // Live actors farther than 100 units from the origin are left out; playback actors
                // use a limit of 10000.
                if (apos.magnitude < 100f)
                {
                    mindist = Mathf.Max(mindist, Vector3.Distance(transform.position, apos));
                    count++; pos += apos;
                }
            }
        }


        foreach (SmartsuitStudioActor actor in ActorsManager.I.playbackActors)
        {
            if (actor.actorVisible)
            {
                Vector3 apos = actor.CenterOfGravity();
                if (apos.magnitude < 10000f)
                {
                    mindist = Mathf.Max(mindist, Vector3.Distance(transform.position, apos));
                    count++; pos += apos;
                }
            }
        }

        // With no actors counted, target becomes transform.forward times start, measured from the
        // world origin.
        if (count > 0) { pos /= count; target = pos; } else { target = transform.forward * start; }
    }
}
