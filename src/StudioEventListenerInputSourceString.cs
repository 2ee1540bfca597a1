/*
 * Passes each raised string, together with the fixed InputSource chosen in the inspector, to a
 * serializable two-argument response event.
 */
using UnityEngine;
using UnityEngine.Events;
using Studio.Scripts;

public class StudioEventListenerInputSourceString :
    StudioEventListenerGenericArgs1<StudioEventString, string>
{
    [SerializeField] private InputSource _input;
    [SerializeField] private UnityEventInputString _response;
    
    public override void OnEventRaised(string arg)
    {
        _response.Invoke(_input, arg);
    }
}

[System.Serializable] public class UnityEventInputString : UnityEvent<InputSource, string> { }
