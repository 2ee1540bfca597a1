/*
 * Passes each hub event raised by its studio event to an inspector-assigned UnityEvent;
 * UnityEventHub makes that event serializable.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Usb;

public class StudioEventListenerHub : StudioEventListenerGenericArgs1<StudioEventHub, HubEvent>
{
    public UnityEventHub Response;

    public override void OnEventRaised(HubEvent arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventHub : UnityEvent<HubEvent> { }
