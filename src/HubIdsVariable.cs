/*
 * Creatable asset that holds hub UUID data as a shared variable.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Usb;

[CreateAssetMenu(fileName = "HubIds.Asset", menuName = "Studio/Variables/Hub Ids", order = 0)]
public class HubIdsVariable : Variable<HubConfiguration.UUIDData>
{
}
