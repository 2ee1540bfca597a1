/*
 * Accepts a dimensions guide entry only when its selected flag is set, filtering out every
 * unselected guide.
 */
using Studio.Scripts.Definitions.Generics;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.Diagnostics.DiagnosticsExtras {
	public class DimensionGuideAcceptRule : AcceptEntryRuleTyped<DimensionsGuide> {
		protected override bool AcceptEntryTyped(DimensionsGuide value) {
			return value.selected;
		}
	}
}
