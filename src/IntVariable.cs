using UnityEngine;

/// <summary>
/// A variable that represents an int value
/// </summary>
[CreateAssetMenu(fileName = "IntVariable.Asset", menuName = "Studio/Variables/Int", order = 0)]
public class IntVariable : Variable<int>
{
    /// <summary>
    /// Assigned ints are clamped, so 100000 becomes 99999 with the default limits.
    /// </summary>
    [Header("Limits")]
    [SerializeField] private int _min = -99999;
    [SerializeField] private int _max = 99999;

    protected override int Validate(int value)
    {
        return Mathf.Clamp(value, _min, _max);
    }
}
