/*
 * Registers a Studio/Sources asset-menu entry that creates a StudioDataSource asset typed to
 * SmartGloves.
 */
using NorreNix;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "SmartGloves .Asset", menuName = "Studio/Sources/SmartGloves data", order = 3)]
    public class DataSourceSmartGloves : StudioDataSource<SmartGloves> {}
}
