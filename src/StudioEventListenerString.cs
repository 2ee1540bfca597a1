/*
 * Passes each string raised by its studio event to the inspector-assigned response event.
 */
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerString : StudioEventListenerGenericArgs1<StudioEventString, string>
{
    public UnityEventString Response;

    public override void OnEventRaised(string arg)
    {
        Response.Invoke(arg);
    }
}
