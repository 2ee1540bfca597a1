/*
 * Get/set pair for a boolean snapping flag on an implementing control.
 */
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio {
public interface IControlSnapping {
    public void SetSnapping(bool value);

    public bool GetSnapping();
}
}
