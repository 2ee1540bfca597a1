/*
 * Event asset that carries a HubEvent, created from the Studio events menu.
 */
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventHub.Asset", menuName = "Studio/Events/Hub")]
public class StudioEventHub : StudioEventBaseArgs1<HubEvent>
{
}
