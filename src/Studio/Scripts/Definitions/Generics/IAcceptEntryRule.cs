/*
 * Rule deciding whether a valuable is accepted by a given instancer.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Definitions.Generics
{
    public interface IAcceptEntryRule
    {
        bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable;
    }
}
