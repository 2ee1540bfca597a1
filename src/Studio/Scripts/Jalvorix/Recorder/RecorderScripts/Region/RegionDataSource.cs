/*
 * Asset type holding RecRegion entries; RegionContainer creates one at runtime and syncs it with
 * the loaded regions.
 */
using NorreNix;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region
{
	[CreateAssetMenu(order = 100, fileName = "RegionDataSource.asset", menuName = "Studio/Sources/Region data")]
	public class RegionDataSource : global::Jalvorix.Smartsuit.Studio.StudioDataSource<RecRegion>
	{
	}
}
