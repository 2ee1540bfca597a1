/*
 * Component that registers with its event asset in Start and unregisters in OnDestroy. Each raise
 * invokes its Response UnityEvent, and raises that happen before Start are not received.
 */
using UnityEngine;
using UnityEngine.Events;

public class StudioEventListenerGenericArgs0<SE> : MonoBehaviour, IStudioEventListenerBaseArgs0 where SE : StudioEventBaseArgs0
{
    public SE Event;

    public UnityEvent Response = new UnityEvent();
    
    private void Start()
    {
        Event.RegisterListener(this);
    }

    private void OnDestroy()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised()
    {
        Response.Invoke();
    }
}
