/*
 * Base for components that register with a two-argument event asset in Start and unregister in
 * OnDestroy. Subclasses decide what OnEventRaised does with both arguments.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class StudioEventListenerGenericArgs2<SE, UE1, UE2> : MonoBehaviour, IStudioEventListenerBaseArgs2<UE1, UE2> where SE : StudioEventBaseArgs2<UE1, UE2>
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

    public abstract void OnEventRaised(UE1 arg1, UE2 arg2);
}
