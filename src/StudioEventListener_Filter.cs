/*
 * Forwards each Filter raised by its event asset to a Response UnityEvent. The serializable
 * UnityEvent subclass lets the inspector show and wire it.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine.Events;

public class StudioEventListenerFilter : StudioEventListenerGenericArgs1<StudioEventFilter, Filter>
{
    public UnityEventFilter Response;

    public override void OnEventRaised(Filter arg)
    {
        Response.Invoke(arg);
    }
}

[Serializable]
public class UnityEventFilter : UnityEvent<Filter>
{
}
