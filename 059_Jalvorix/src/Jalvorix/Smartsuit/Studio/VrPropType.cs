using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Serialization;
using Jalvorix.Common;
using Jalvorix.Extensions;

namespace Jalvorix.Smartsuit.Studio {
public enum VrPropType {
    /// <summary>
    /// First member, so NORMAL is the value of any unset field.
    /// </summary>
    NORMAL,
    CAMERA,
    STICK
}
}
