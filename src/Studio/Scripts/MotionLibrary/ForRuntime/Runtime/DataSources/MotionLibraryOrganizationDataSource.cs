/*
 * Asset-creatable initializable data source holding Motion Library organizations, used for lookups
 * by stored value.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.MotionLibrary;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryOrganizationsDataSource", menuName = "Studio/Motion Library/Sources/Organizations")]
    internal class MotionLibraryOrganizationDataSource : InitializableDataSource<MotionLibraryOrganization> {}
}
