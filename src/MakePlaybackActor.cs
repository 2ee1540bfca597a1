/*
 * Marks its actor as a playback actor and, whenever a recording loads, sets the actor's hub id to
 * the suit name of the recording's first info entry.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

[RequireComponent(typeof(SmartsuitStudioActor))]
public class MakePlaybackActor : MonoBehaviour
{
    SmartsuitStudioActor actor;

    void Start()
    {
        actor = this.GetComponentPerformance<SmartsuitStudioActor>();
        actor.isPlayback = true;
        RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
    }

    void RawPlayback_OnFileLoaded()
    {
        // Uses only the first info entry, so a recording with several suits drives this actor from
        // the first.
        actor.SetHubId(RawPlayback.currentRecording.ssrInfo[0].suitname);
    }
}
