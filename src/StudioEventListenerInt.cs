/*
 * Passes each int raised by its studio event to an inspector-assigned UnityEvent; UnityEventInt
 * makes that event serializable.
 */
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerInt : StudioEventListenerGenericArgs1<StudioEventInt, int>
{
    public UnityEventInt Response;

    public override void OnEventRaised(int arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventInt : UnityEvent<int> { }
