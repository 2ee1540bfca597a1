/*
 * Creatable asset that holds a network configuration query as a shared variable.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Usb;

[CreateAssetMenu(fileName = "NetworkConfig.Asset", menuName = "Studio/Variables/Network Config", order = 0)]
public class NetworkConfigVariable : Variable<QueryWriteNetwork>
{
}
