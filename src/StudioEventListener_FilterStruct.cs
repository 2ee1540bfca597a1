/*
 * Forwards each FilterStruct raised by its event asset to a Response UnityEvent. The serializable
 * UnityEvent subclass lets the inspector show and wire it.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.Events;

public class StudioEventListenerFilterStruct : StudioEventListenerGenericArgs1<StudioEventFilterStruct, FilterStruct>
{
    public UnityEventFilterStruct Response;

    public override void OnEventRaised(FilterStruct arg)
    {
        Response.Invoke(arg);
    }
}

[Serializable]
public class UnityEventFilterStruct : UnityEvent<FilterStruct>
{
}
