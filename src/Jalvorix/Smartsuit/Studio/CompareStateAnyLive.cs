/*
 * Passes when any suit in StudioBehavior.LiveAliveSuits reports an FPS above zero; an empty
 * collection, or all suits at zero, fails.
 */
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyLive : CompareState
    {
        public override bool Pass()
        {
            var activeSuits = StudioBehavior.LiveAliveSuits;
            
            foreach (var suit in activeSuits) 
            {
                if (suit.FPS > 0f)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
