using UnityEngine;
using NorreNix;
using Jalvorix.Smartsuit.Studio;

/// <summary>
/// Raises its change event even when the same Solution is set again, so listeners refresh after
/// in-place edits.
/// </summary>
[CreateAssetMenu(fileName = "SolutionVariable.Asset", menuName = "Studio/Variables/Solution", order = 0)]
public class SolutionVariable : Variable<Solution>
{
    /// <summary>
    /// The current project file, for the current solution's variable: each solution set takes its
    /// stored project file here before the other listeners run.
    /// </summary>
    public ProjectFileVariable projectFile;

    protected override bool RaiseIfSameValueSet
    {
        get { return true; }
    }

    private void OnEnable()
    {
        OnChange.AddListener(solution =>
        {
            if (projectFile && solution != null)
                projectFile.Value = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
        });
    }
}
