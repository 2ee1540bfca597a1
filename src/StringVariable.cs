using UnityEngine;

/// <summary>
/// A variable that represents a string value
/// </summary>
[CreateAssetMenu(fileName = "StringVariable.Asset", menuName = "Studio/Variables/String", order = 0)]
public class StringVariable : Variable<string>
{
    /// <summary>
    /// When set, assigning an unchanged value still raises OnChange.
    /// </summary>
    [SerializeField] private bool RaiseIfSameValue;

    protected override bool RaiseIfSameValueSet => RaiseIfSameValue;
    /// <summary>
    /// Reading Value may first trigger loading.
    /// </summary>
    public bool IsNullOrEmpty() => string.IsNullOrEmpty(Value);
}
