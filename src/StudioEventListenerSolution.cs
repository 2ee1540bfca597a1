/*
 * Passes each Solution raised by its studio event to an inspector-assigned UnityEvent;
 * UnityEventSolution makes that event serializable.
 */
using NorreNix;
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerSolution : StudioEventListenerGenericArgs1<StudioEventSolution, Solution>
{
    public UnityEventSolution Response;

    public override void OnEventRaised(Solution arg)
    {
        Response.Invoke(arg);
    }
}

[System.Serializable] public class UnityEventSolution : UnityEvent<Solution> { }
