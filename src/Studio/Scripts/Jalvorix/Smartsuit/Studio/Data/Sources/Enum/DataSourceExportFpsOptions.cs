/*
 * A dropdown source of fps export standards. FindIndexFromFps matches an entry's Fps by exact
 * float equality, so 29.97 only matches an entry holding exactly that float.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources.Enum
{
    [CreateAssetMenu(fileName = "fpsExportStandards.asset", menuName = "Studio/Sources/Dropdown/Fps export standards", order = 100)]
    public class DataSourceExportFpsOptions : StudioDataSource<FpsExportStandard>
    {
        public int FindIndexFromFps(float fps)
        {
            return DataList.IndexOf(d => d.Fps == fps);
        }
    }
}
