/*
 * Registers with a solution-and-project event on Start and unregisters on OnDestroy. Both
 * arguments of every raise are passed unchanged to a serializable two-argument response event.
 */
using UnityEngine;
using UnityEngine.Events;
using NorreNix;

public class StudioEventListenerSolutionProject : MonoBehaviour, IStudioEventListenerBaseArgs2<Solution, ProjectFile>
{
    public StudioEventSolutionProject Event;
    public UnityEventSolutionProject Response;

    void Start()
    {
        // Registration happens in Start, so raises that occur before this component's Start are
        // not received.
        Event.RegisterListener(this);
    }

    void OnDestroy()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(Solution arg1, ProjectFile arg2)
    {
        Response.Invoke(arg1, arg2);
    }
}

[System.Serializable] public class UnityEventSolutionProject : UnityEvent<Solution, ProjectFile> { }
