/*
 * Kinds of VR prop: normal, camera or stick.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio {
public enum VrPropType {
    NORMAL,
    CAMERA,
    STICK
}
}
