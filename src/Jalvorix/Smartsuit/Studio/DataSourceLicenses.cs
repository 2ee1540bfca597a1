/*
 * Holds team licenses; Init does nothing, so the list keeps whatever is added to it.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Licenses.Asset", menuName = "Studio/Sources/Licenses")]
    public class DataSourceLicenses : StudioDataSource<TeamLicense>
    {
        public override void Init()
        {
        }
    }
}
