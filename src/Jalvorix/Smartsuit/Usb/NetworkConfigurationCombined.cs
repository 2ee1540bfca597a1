/*
 * Bundles a hub's LPRData network settings with its UUIDData in one value.
 */
using System.IO.Ports;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb {
public struct NetworkConfigurationCombined {
    public HubConfiguration.LPRData Network;
    public HubConfiguration.UUIDData UuIds;
}
}
