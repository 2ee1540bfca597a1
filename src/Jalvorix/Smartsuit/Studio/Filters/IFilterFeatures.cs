namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// Marks a feature a filter offers to other filters (locks, calibration, steps ...);
    /// Filter.GetFilterWithSupport finds the filter that implements it.
    /// </summary>
    public interface IFilterFeatures
    {
    }
}
