/*
 * Asset-creatable data source of plain string values with no added behaviour.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryStringDataSource.asset", menuName = "Studio/Motion Library/Sources/StringDataSource")]
    internal class MotionLibraryStringDataSource : StudioDataSource<StringValuable> {}
}
