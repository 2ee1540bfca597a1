/*
 * Unity asset menu entry for a data source that holds LivePresetBin entries.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Live.Preset
{
   [CreateAssetMenu(order = 100, fileName = "LivePresetBin.asset", menuName = "Studio/Sources/Live Preset Bin")]
   public class LivePresetBinDataSource : StudioDataSource<LivePresetBin>
   {
   }
}
