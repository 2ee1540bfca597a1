using UnityEngine;

/// <summary>
/// A variable that represents a float value
/// </summary>
[CreateAssetMenu(fileName = "FloatVariable.Asset", menuName = "Studio/Variables/Float", order = 0)]
public class FloatVariable : Variable<float>
{
    /// <summary>
    /// Assigned values are clamped to [_min, _max]: with the default limits, 100000 is stored as
    /// 99999.
    /// </summary>
    [Header("Limits")]
    [SerializeField] private float _min = -99999f;
    [SerializeField] private float _max = 99999f;

    protected override float Validate(float value)
    {
        return Mathf.Clamp(value, _min, _max);
    }
}
