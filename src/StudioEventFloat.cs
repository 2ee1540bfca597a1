/*
 * Event asset that carries a float, created from the Studio events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventFloat.Asset", menuName = "Studio/Events/Float Event")]
public class StudioEventFloat : StudioEventBaseArgs1<float>
{
    
}
