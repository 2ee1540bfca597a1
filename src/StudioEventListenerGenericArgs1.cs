/*
 * Base for components that register with a one-argument event asset in Start and unregister in
 * OnDestroy. Subclasses decide what OnEventRaised does with the argument.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class StudioEventListenerGenericArgs1<SE, UE> : MonoBehaviour, IStudioEventListenerBaseArgs1<UE> where SE : StudioEventBaseArgs1<UE>
{
    public SE Event;

    private void Start()
    {
        Event.RegisterListener(this);
    }

    private void OnDestroy()
    {
        Event.UnregisterListener(this);
    }

    public abstract void OnEventRaised(UE arg);
}
