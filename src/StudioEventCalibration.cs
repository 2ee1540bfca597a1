/*
 * Event asset that carries a calibration struct from ActorTPoser, created from the Studio events
 * menu.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventCalibration.Asset", menuName = "Studio/Events/Calibration")]
public class StudioEventCalibration : StudioEventBaseArgs1<ActorTPoser.CalibrationStruct>
{
    
}
