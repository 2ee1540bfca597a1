using UnityEngine;

/// <summary>
/// A variable that represents a string value
/// </summary>
[CreateAssetMenu(fileName = "StringAlwaysRaiseVariable.Asset", menuName = "Studio/Variables/String (Always Raise)",
	order = 0)]
public class StringAlwaysRaiseVariable : Variable<string>
{
	public bool IsNullOrEmpty() => string.IsNullOrEmpty(Value);

	protected override bool RaiseIfSameValueSet => true;
}
