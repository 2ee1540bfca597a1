/*
 * Drives the minHeight expansion from the bool of the BoolVariableProvider returned by
 * GetComponentInParentPerformance. The provider is fetched on first use and cached until it is
 * destroyed.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Variables;
using Studio.Scripts.Definitions.Variables.Provider;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public class ExpandToFitChildIfBoolProvider : ExpandToFitChild
    {
        protected override bool IsExpanded => Provider.Value.Value;

        private BoolVariableProvider _provider;

        private BoolVariableProvider Provider => _provider
            ? _provider
            : _provider = this.GetComponentInParentPerformance<BoolVariableProvider>();
    }
}
