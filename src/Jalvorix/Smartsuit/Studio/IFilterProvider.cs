/*
 * Gives access to a Filter and reports through IsLive whether the provider is live.
 */
using Jalvorix.Smartsuit.Studio.Data;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
public interface IFilterProvider {
    public Filter GetFilter();
    public bool IsLive();
}
}
