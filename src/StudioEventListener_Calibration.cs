/*
 * Forwards each calibration struct raised by its event asset to a Response UnityEvent. The
 * serializable UnityEvent subclass lets the inspector show and wire it.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.Events;

public class StudioEventListenerCalibration : StudioEventListenerGenericArgs1<StudioEventCalibration, ActorTPoser.CalibrationStruct>
{
    public UnityEventCalibration Response;

    public override void OnEventRaised(ActorTPoser.CalibrationStruct arg)
    {
        Response.Invoke(arg);
    }
}

[Serializable]
public class UnityEventCalibration : UnityEvent<ActorTPoser.CalibrationStruct>
{
}
