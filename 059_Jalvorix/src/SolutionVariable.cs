using UnityEngine;
using NorreNix;

/// <summary>
/// Raises its change event even when the same Solution is set again, so listeners refresh after
/// in-place edits.
/// </summary>
[CreateAssetMenu(fileName = "SolutionVariable.Asset", menuName = "Studio/Variables/Solution", order = 0)]
public class SolutionVariable : Variable<Solution>
{
    protected override bool RaiseIfSameValueSet
    {
        get { return true; }
    }
}
