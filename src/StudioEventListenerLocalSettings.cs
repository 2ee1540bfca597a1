/*
 * Passes each LocalSettings raised by its studio event to an inspector-assigned UnityEvent;
 * UnityEventLocalSettings makes that event serializable.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerLocalSettings : StudioEventListenerGenericArgs1<StudioEventLocalSettings, LocalSettings>
{
    public UnityEventLocalSettings Response;

    public override void OnEventRaised(LocalSettings arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventLocalSettings : UnityEvent<LocalSettings> { }
