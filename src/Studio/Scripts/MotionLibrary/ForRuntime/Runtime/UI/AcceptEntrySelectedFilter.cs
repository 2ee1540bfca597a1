/*
 * Entry rule that admits only search filter values currently marked selected; every other valuable
 * type is rejected.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Generics;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  public class AcceptEntrySelectedFilter : IAcceptEntryRule {
    public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable {
      if (valuable is SearchFilterValue searchFilterValue) return searchFilterValue.Selected;
      return false;
    }
  }
}
