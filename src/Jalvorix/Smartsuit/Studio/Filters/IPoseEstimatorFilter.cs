/*
 * Supplies action probabilities, either current or for a given frame.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    public interface IPoseEstimatorFilter : IFilterFeatures
    {
        ActionProbabilities Probabilities();
        ActionProbabilities Probabilities(int frame);
    }
}
