/*
 * Get/set pair for a boolean visibility flag on an implementing control.
 */
namespace Jalvorix.Smartsuit.Studio {
public interface IControlVisibility {
    public void SetVisibility(bool value);

    public bool GetVisibility();
}
}
