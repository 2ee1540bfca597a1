/*
 * Forwards each BodyModel raised by its event asset to a Response UnityEvent. The serializable
 * UnityEvent subclass lets the inspector show and wire it.
 */
using System;
using Jalvorix.Smartsuit;
using UnityEngine.Events;

public class StudioEventListenerBodyModel : StudioEventListenerGenericArgs1<StudioEventBodyModel, BodyModel>
{
    public UnityEventBodyModel Response;

    public override void OnEventRaised(BodyModel arg)
    {
        Response.Invoke(arg);
    }
}

[Serializable]
public class UnityEventBodyModel : UnityEvent<BodyModel>
{
}
