/*
 * Passes each RecInfo raised by its studio event to an inspector-assigned UnityEvent;
 * UnityEventRecording makes that event serializable.
 */
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerRecording : StudioEventListenerGenericArgs1<StudioEventRecording, RecInfo>
{
    public UnityEventRecording Response;

    public override void OnEventRaised(RecInfo arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventRecording : UnityEvent<RecInfo> { }
