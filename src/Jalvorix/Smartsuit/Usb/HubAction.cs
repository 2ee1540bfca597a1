/*
 * Hub actions: upgrade start, upgrade finish and Wi-Fi setup.
 */
using System.IO.Ports;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb {
public enum HubAction {
    UpgradeStart,
    UpgradeFinish,
    SetupWifi
}
}
