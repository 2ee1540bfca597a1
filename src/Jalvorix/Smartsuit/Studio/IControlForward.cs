/*
 * Get/set pair for a boolean forward flag on an implementing control.
 */
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio {
public interface IControlForward {
    public void SetForward(bool value);

    public bool GetForward();
}
}
