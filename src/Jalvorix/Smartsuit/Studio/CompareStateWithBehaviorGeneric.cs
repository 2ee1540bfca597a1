/*
 * Condition that passes when a T is found on this object or a parent. The search runs only while
 * target is still null, and a found value is kept for later calls.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CompareStateWithBehaviorGeneric<T> : CompareState
    {
        public T target;

        public override bool Pass()
        {
            if (target == null)
            {
                target = this.GetComponentInParentPerformance<T>();
            }

            var exists = target != null;

            return exists;
        }
    }
}
