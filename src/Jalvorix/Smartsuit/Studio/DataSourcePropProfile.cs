/*
 * Holds prop profiles; Init does nothing, so the list keeps whatever is added to it.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "PropProfiles.Asset", menuName = "Studio/Sources/Prop profile data", order = 2)]
    public class DataSourcePropProfile : StudioDataSource<PropProfile>
    {
        public override void Init()
        {
        }
    }
}
