/*
 * Maximum rule for CompareNumberBehaviour: a value counts only when it is strictly greater than
 * the old one. The new value is the larger of A and B, with A kept on ties, so A=3, B=5 gives 5.
 */
using System;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MaxNumberBehaviour<T,H> : CompareNumberBehaviour<T,H> where T : IComparable where H : UnityEvent<T>
    {
        protected override bool Evaluate(T value, T oldValue)
        {
            return value.CompareTo(oldValue) > 0;
        }

        protected override T GetNewValue()
        {
            return A.CompareTo(B) < 0 ? B : A;
        }
    }
}
