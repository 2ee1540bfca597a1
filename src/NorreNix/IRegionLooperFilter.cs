namespace NorreNix
{
    /// <summary>
    /// Marks the filter that loops the selected region; FilteredActor adds one when a filter
    /// needs it.
    /// </summary>
    public interface IRegionLooperFilter
    {
    }
}
