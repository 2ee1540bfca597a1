namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::NorreNix;
    using Scripts.Definitions.DataSourceProvider;
    using UnityEngine;

    /// <summary>
    ///     monobehavior for storing a project entry, a solution in the studio.
    /// </summary>
    public class ProjectEntry : DataViewEntryWithProperty<Solution>
    {
    }
}
