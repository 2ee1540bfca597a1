/*
 * Event asset that carries a Filter, created from the Studio events menu.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventFilter.Asset", menuName = "Studio/Events/Filter")]
public class StudioEventFilter : StudioEventBaseArgs1<Filter>
{
}
