/*
 * Event asset that carries a FilterStruct, created from the Studio events menu.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventFilterStruct.Asset", menuName = "Studio/Events/Filter Struct")]
public class StudioEventFilterStruct : StudioEventBaseArgs1<FilterStruct>
{
    
}
