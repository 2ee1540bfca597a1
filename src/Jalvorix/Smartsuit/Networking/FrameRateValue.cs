/*
 * Frame-rate options, where each member's integer value matches the number in its name.
 */
using Jalvorix;
using UnityEngine;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Networking {
public enum FrameRateValue {
    FPS_25 = 25,
    FPS_50 = 50,
    FPS_100 = 100,
    FPS_125 = 125,
    FPS_200 = 200,
}
}
