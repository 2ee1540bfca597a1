/*
 * Passes each Prop raised by its studio event to an inspector-assigned UnityEvent. The fully
 * qualified name picks the Smartsuit Studio Prop type, and UnityEventProp makes the event
 * serializable.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

public class StudioEventListenerProp : StudioEventListenerGenericArgs1<StudioEventProp, Jalvorix.Smartsuit.Studio.Prop>
{
    public UnityEventProp Response;

    public override void OnEventRaised(Jalvorix.Smartsuit.Studio.Prop arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventProp : UnityEvent<Jalvorix.Smartsuit.Studio.Prop> { }
