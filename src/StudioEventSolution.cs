/*
 * Event asset that carries a Solution, created from the Studio events menu.
 */
using NorreNix;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventSolution.Asset", menuName = "Studio/Events/Solution Event")]
public class StudioEventSolution : StudioEventBaseArgs1<Solution>
{
    
}
