/*
 * Registers with a parameterless studio event on Start and unregisters on OnDestroy. Each raise
 * invokes the response with the fixed InputSource set in the inspector, so listeners can tell
 * which input triggered it.
 */
using UnityEngine;
using UnityEngine.Events;
using Studio.Scripts;

public class StudioEventListenerInputSource : MonoBehaviour, IStudioEventListenerBaseArgs0
{
    [SerializeField] private StudioEvent _event;
    [SerializeField] private InputSource _input;
    [SerializeField] private UnityEventInput _response;

    private void Start()
    {
        _event.RegisterListener(this);
    }

    private void OnDestroy()
    {
        _event.UnregisterListener(this);
    }

    public void OnEventRaised()
    {
        _response.Invoke(_input);
    }
}

[System.Serializable] public class UnityEventInput : UnityEvent<InputSource> { }
