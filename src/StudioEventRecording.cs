/*
 * Event asset that carries a RecInfo, created from the Studio events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventRecording.Asset", menuName = "Studio/Events/Recording Event")]
public class StudioEventRecording : StudioEventBaseArgs1<RecInfo>
{
    
}
