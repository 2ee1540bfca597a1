/*
 * Selectable value that also supplies a label position, text and colour.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface ILabelInfo : IValuable, ISelectable
    {
        Vector3 LabelPosition { get; }
        string LabelText { get;}
        Color LabelColor { get; }
    }
}
