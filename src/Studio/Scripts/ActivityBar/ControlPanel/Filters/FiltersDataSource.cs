/*
 * Asset type that holds a list of filters as a studio data source, adding no behaviour of its own.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Studio.Scripts.ActivityBar.ControlPanel.Filters
{
    [CreateAssetMenu(fileName = "Filters.Asset", menuName = "Studio/Sources/Filters valuables", order = 2)]
    public class FiltersDataSource : StudioDataSource<Filter>
    {
    }
}
