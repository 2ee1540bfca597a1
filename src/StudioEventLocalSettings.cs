/*
 * Event asset that carries LocalSettings, created from the Studio events menu.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventLocalSettings.Asset", menuName = "Studio/Events/Local Settings")]
public class StudioEventLocalSettings : StudioEventBaseArgs1<LocalSettings>
{
    
}
