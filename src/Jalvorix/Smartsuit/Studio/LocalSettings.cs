/*
 * Plain string settings for hub id, country and city, each null by default.
 */
using Jalvorix.Smartsuit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.UI;

namespace Jalvorix.Smartsuit.Studio {
public struct LocalSettings {
    public string hubId;
    public string country;
    public string city;
}
}
