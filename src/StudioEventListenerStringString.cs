/*
 * Passes both strings of each raise by its studio event to an inspector-assigned UnityEvent;
 * UnityEventStringString makes that event serializable.
 */
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerStringString : StudioEventListenerGenericArgs2<StudioEventStringString, string, string>
{
    public UnityEventStringString Response;

    public override void OnEventRaised(string arg1, string arg2)
    {
        Response.Invoke(arg1, arg2);
    }
}

[System.Serializable] public class UnityEventStringString : UnityEvent<string, string> { }
