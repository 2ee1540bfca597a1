/*
 * Valuable with a position, a validity flag and a string uid for selection.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface ISelectable : IValuable
    {
        Vector3 SelectablePosition { get; }

        bool ValidSelectable { get; }

        string ElementUid { get; }
    }
}
