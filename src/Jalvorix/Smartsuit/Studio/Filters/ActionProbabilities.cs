/*
 * Stores one probability per recognised action in an array indexed by the action's number, created
 * on first write, and picks the most likely action.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    public struct ActionProbabilities
    {
        public ActionProbability[] probabilities;

        public float this[DynamicAction action]
        {
            // Reads 0 until any value has been written.
            get => probabilities?[(int) action] ?? 0.0f;
            set
            {
                if (probabilities == null)
                {
                    // Sized to Last, so slots run from Idle through SitDown, and unset slots read
                    // as probability 0.
                    probabilities = new ActionProbability[(int)DynamicAction.Last];
                }
                probabilities[(int) action] =
                    new ActionProbability() { action = action, probability = value };
            }
        }

        public DynamicAction GetMostProbable()
        {
            if (probabilities == null)
                return DynamicAction.Idle;
            
            int found = 0;
            for (int i = 0; i < probabilities.Length; i++)
            {
                var probability = probabilities[i];
                // Strict greater-than keeps the earliest of equal values, so all zeros give Idle;
                // the winning index is returned as the action.
                if (probability > probabilities[found])
                {
                    found = i;
                }
            }

            return (DynamicAction) found;
        }
    }
}
