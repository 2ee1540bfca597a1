using Jalvorix.Smartsuit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ValidationResult = Jalvorix.Utils.FileName.Validation.ValidationResult;
using Jalvorix.UI;
using static Jalvorix.Signals.Signals;
using static Parameters;

namespace Jalvorix.Smartsuit.Studio {
/// <summary>
/// A struct, so assignment copies it; changing a copy's fields leaves the original unchanged.
/// </summary>
public struct LocalSettings {
    public string hubId;
    public string country;
    public string city;
}
}
