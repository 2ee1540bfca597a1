/*
 * Lets a view entry holding a BodyModel copy that model's hand data into the nearest
 * BodyDimensionsPanel among its parents.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.Diagnostics.DiagnosticsExtras {
	public class HandPresetEntry : DataViewEntryWithProperty<BodyModel> {
		public void ApplyPreset() {
			var panel = this.GetComponentInParentPerformance<BodyDimensionsPanel>();
			panel.CopyHands(Value);
		}
	}
}
