/*
 * Pairs an action with its probability; implicit conversions let it stand in for either the float
 * or the action.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    public struct ActionProbability
    {
        public DynamicAction action;
        public float probability;

        public static implicit operator float(ActionProbability prob) => prob.probability;
        public static implicit operator DynamicAction(ActionProbability prob) => prob.action;
    }
}
