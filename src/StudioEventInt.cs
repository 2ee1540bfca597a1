/*
 * Event asset that carries an int, created from the Studio events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventInt.Asset", menuName = "Studio/Events/Integer Event")]
public class StudioEventInt : StudioEventBaseArgs1<int>
{
    
}
