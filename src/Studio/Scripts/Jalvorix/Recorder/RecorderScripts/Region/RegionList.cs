/*
 * Binds RegionPanel entries to the RecRegion source that RegionContainer exposes, through the
 * generic instancer.
 */
using NorreNix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region
{
	public class RegionList : ExternalDataSourceInstancer<RecRegion, RecRegion, RegionPanel, RegionContainer>
	{
	}
}
