using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public interface IFilterSetup
    {
        /// <summary>
        /// The name of the filter that is going to be displayed in the list
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Is it going to be displayed in the list
        /// </summary>
        bool DisplayInStudio { get; }

        /// <summary>
        /// Priority (Low value - high priority)
        /// </summary>
        int Order { get; }

        bool SupportsLive { get; }

        FilterGroup Group { get; }

        /// <summary>
        /// Paired with RequirementData; both requirement enums use NONE as their zero value.
        /// </summary>
        FilterSuitBodyModelMode RequirementBodyModel { get; }

        FilterSuitDataMode RequirementData { get; }

        bool Hidden { get; }

        bool HiddenLive { get; }

        /// <summary>
        /// AlwaysOnLive and LockedOnLive are separate flags, so a filter can set either one alone.
        /// </summary>
        bool AlwaysOnLive { get; }

        bool LockedOnLive { get; }

        /// <summary>
        /// Playback has its own always-on flag, independent of the live ones.
        /// </summary>
        bool AlwaysOnPlayback { get; }

        bool Persisted { get; }

        bool Requires8G { get; }

        string Description { get; }
    }

    /// <summary>
    /// NONE is the zero value, so a filter with no group set reads as NONE.
    /// </summary>
    public enum FilterGroup {
        NONE,
        ROOT_MOTION,
        PROP,
        LOCKING
    }

    public enum FilterSuitBodyModelMode {
        NONE,
        BODY_MODEL,
        NO_BODY_MODEL
    }

    /// <summary>
    /// NONE comes first here too, so an unset data mode reads as NONE.
    /// </summary>
    public enum FilterSuitDataMode {
        NONE,
        FUSED_DATA,
        RAW_DATA
    }
}
