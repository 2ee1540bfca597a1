/*
 * Event asset that carries two strings, created from the Studio events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventStringString.Asset", menuName = "Studio/Events/String String Event")]
public class StudioEventStringString : StudioEventBaseArgs2<string,string>
{
    
}
