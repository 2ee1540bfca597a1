using Jalvorix.Smartsuit.Studio.Core;
using Jalvorix.Smartsuit.Studio.Data;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Undo.Commands;
using Jalvorix.UI;
using Studio.Scripts.Jalvorix.Idents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Parameters;
using Jalvorix.Common;
using Jalvorix.Village.Data;

namespace Jalvorix.Smartsuit.Studio {
/// <summary>
/// Pairs a filter with whether its source is live; IFilterSetup flags describe live and playback
/// behaviour separately.
/// </summary>
public interface IFilterProvider {
    public Filter GetFilter();
    public bool IsLive();
}
}
