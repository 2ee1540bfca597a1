/*
 * Contract reporting whether the element can be dragged, as a bool.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Valuables
{
    public interface IControlDrag
    {
        bool IsDraggable { get; }
    }
}
