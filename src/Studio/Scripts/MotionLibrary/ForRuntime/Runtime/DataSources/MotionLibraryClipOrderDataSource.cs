/*
 * Asset-creatable data source holding ClipOrder entries, with no behaviour beyond the base data
 * source.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryClipOrderDataSource.asset", menuName = "Studio/Motion Library/Sources/ClipOrderDataSource")]
    internal class MotionLibraryClipOrderDataSource : StudioDataSource<ClipOrder> {}
}
