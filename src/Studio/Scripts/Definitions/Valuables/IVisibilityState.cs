/*
 * Contract for a read-write integer visibility state on an element.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Valuables
{
    public interface IVisibilityState
    {
        int VisibilityState { get; set; }
    }
}
