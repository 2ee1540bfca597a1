/*
 * Contract for reading an integer visibility state without setting it.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Valuables
{
    public interface IVisibilityStateReadOnly
    {
        int VisibilityState { get; }
    }
}
