/*
 * Event asset that carries a string, created from the Studio events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventString.Asset", menuName = "Studio/Events/String Event")]
public class StudioEventString : StudioEventBaseArgs1<string>
{
    
}
