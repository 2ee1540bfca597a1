/*
 * Passes when a port value lies inside the receiver's listen range, or outside it when
 * inverseLogic is set.
 */
using Jalvorix.Smartsuit.Networking;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateIntInListenPorts : CompareState
    {
        public UIntReference reference;
        public bool inverseLogic;

        public override bool Pass()
        {
            // Without a receiver instance the check passes, whatever inverseLogic says.
            if (SmartsuitReceiver.I == null)
            {
                return true;
            }

            // Both ends are inclusive: with a range of 100 to 200, both 100 and 200 count as
            // inside.
            var greaterThanMin = reference.Value >= SmartsuitReceiver.I.portRangeStart;
            var lessThanMax = reference.Value <= SmartsuitReceiver.I.portRangeEnd;

            var inRange = greaterThanMin && lessThanMax;
            
            return (inverseLogic && !inRange) || (!inverseLogic && inRange);
        }
    }
}
