/*
 * Passes each float raised by its studio event to an inspector-assigned UnityEvent;
 * UnityEventFloat makes that event serializable.
 */
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerFloat : StudioEventListenerGenericArgs1<StudioEventFloat, float>
{
    public UnityEventFloat Response;

    public override void OnEventRaised(float arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventFloat : UnityEvent<float> { }
