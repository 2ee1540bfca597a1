/*
 * Parameterless event asset that can be created from the Studio events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEvent.Asset", menuName = "Studio/Events/Studio Event")]
public class StudioEvent : StudioEventBaseArgs0
{
    
}
