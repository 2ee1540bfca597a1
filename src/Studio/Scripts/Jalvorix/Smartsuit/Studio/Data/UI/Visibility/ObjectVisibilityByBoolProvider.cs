/*
 * Shows or hides the object by the bool of the IProvideVariable returned by
 * GetComponentInParentPerformance. The cast in GetState throws if that variable is not a
 * Variable<bool>.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Variables;
using Studio.Scripts.Definitions.Variables.Provider;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI.Visibility
{
    public class ObjectVisibilityByBoolProvider : ObjectVisibilityByCondition
    {
        private IProvideVariable _provider;

        /// <summary>
        /// ?? does no Unity destroyed-object check on an interface reference, so the first provider
        /// found stays cached.
        /// </summary>
        private IProvideVariable Provider => _provider ?? (_provider = this.GetComponentInParentPerformance<IProvideVariable>());

        public override bool GetState() => ((Variable<bool>)Provider.Value).Value;
    }
}
