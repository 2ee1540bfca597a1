/*
 * Event asset that carries a Prop, created from the Studio events menu.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventProp.Asset", menuName = "Studio/Events/Prop")]
public class StudioEventProp : StudioEventBaseArgs1<Jalvorix.Smartsuit.Studio.Prop>
{
}
