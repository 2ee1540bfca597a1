/*
 * A view entry holding one DimensionsGuide value; it adds nothing to its base.
 */
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Studio.Scripts.Jalvorix.Diagnostics.DiagnosticsExtras {
	public class DimensionsGuideEntry : DataViewEntryWithProperty<DimensionsGuide> {
	}
}
