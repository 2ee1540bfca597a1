/*
 * Focus target exposing a position and a look rotation as Vector3 values.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface IFocusable : IValuable
    {
        Vector3 SelectablePosition { get; }
        Vector3 SelectableLookRotation { get; }
    }
}
