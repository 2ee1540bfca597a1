/*
 * Brush queried per column index and relative position for height and colour, plus fill, refresh
 * and zero settings.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Drawing
{
    public interface IRelativeBrush
    {
        float GetColumnHeight(uint index, float relativeColumn);
        Color32 GetColumnColor(uint index, float relativeColumn);
        bool UseFilling();
        uint RefreshID();
        float ZeroHeight();
    }
}
