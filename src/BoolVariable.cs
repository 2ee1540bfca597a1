using UnityEngine;

/// <summary>
/// A variable that represents a boolean value
/// </summary>
[CreateAssetMenu(fileName = "BoolVariable.Asset", menuName = "Studio/Variables/Bool", order = 0)]
public class BoolVariable : Variable<bool>
{
	/// <summary>
	/// When set, assigning the same value still notifies listeners.
	/// </summary>
	[SerializeField] private bool RaiseIfSameValue;

	protected override bool RaiseIfSameValueSet => RaiseIfSameValue;

	/// <summary>
	/// Goes through Value, so it validates, notifies and persists.
	/// </summary>
	public void Toggle()
	{
		Value = !Value;
	}

	public void SetTrue()
	{
		Value = true;
	}

	public void SetFalse()
	{
		Value = false;
	}
}
