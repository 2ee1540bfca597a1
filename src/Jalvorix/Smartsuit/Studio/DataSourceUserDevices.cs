/*
 * Holds user device records; Init does nothing, so the list keeps whatever is added to it.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "UserDevicesData.Asset", menuName = "Studio/Sources/User Devices")]
    public class DataSourceUserDevices : StudioDataSource<RmpUserDevices>
    {
        public override void Init()
        {
        }
    }
}
