using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

/// <summary>
/// Relays each Prop raised by a StudioEventProp to the response handlers.
/// </summary>
public class StudioEventListenerProp : StudioEventListenerGenericArgs1<StudioEventProp, Prop>
{
    public UnityEventProp Response;

    public override void OnEventRaised(Prop arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventProp : UnityEvent<Prop> { }
