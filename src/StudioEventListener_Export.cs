/*
 * Forwards each ExportEvent raised by its event asset to a Response UnityEvent. The serializable
 * UnityEvent subclass lets the inspector show and wire it.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.Events;

public class StudioEventListenerExport : StudioEventListenerGenericArgs1<StudioEventExport, ExportEvent>
{
    public UnityEventExport Response;

    public override void OnEventRaised(ExportEvent arg)
    {
        Response.Invoke(arg);
    }
}

[Serializable]
public class UnityEventExport : UnityEvent<ExportEvent>
{
}
