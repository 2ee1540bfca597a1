/*
 * Record of a hub action with the hub id, firmware strings and an integer status code.
 */
using System.IO.Ports;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb {
public struct HubEvent {
    public string hubId;
    public HubAction action;
    public string hubFirmware;
    public string bootloaderFirmware;
    public int statusCode;

}
}
