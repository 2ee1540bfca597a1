/*
 * Holds Solution entries; Init does nothing, so the list keeps whatever is added to it.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Projects.Asset", menuName = "Studio/Sources/Projects data", order = 2)]
    public class DataSourceProjects : StudioDataSource<Solution>
    {
        public override void Init()
        {
        }
    }
}
