/*
 * A serializable playback payload of time, actor and frame, and a concrete UnityEvent type that
 * carries it.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

[System.Serializable]
public struct PlaybackData
{
    public float Time;
    public SmartsuitStudioActor Actor;
    public int Frame;

    public PlaybackData(float inTime, SmartsuitStudioActor inActor, int inFrame)
    {
        Time = inTime;
        Actor = inActor;
        Frame = inFrame;
    }

}

[System.Serializable]
public class UnityEventPlayback : UnityEvent<PlaybackData> { }
