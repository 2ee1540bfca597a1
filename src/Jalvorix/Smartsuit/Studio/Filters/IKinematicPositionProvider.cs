/*
 * Declares no members of its own; it only derives from IFilterFeatures.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class IKinematicPositionProvider : IFilterFeatures
    {
    }
}
