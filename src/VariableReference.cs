/*
 * Serializable field that yields either an inline constant or a Variable asset's value, chosen by
 * useConstant, and converts implicitly to T.
 */
using System;
using UnityEngine;

public abstract class AVariableReference
{
	public virtual string StringValue { get; } = "not-implemented";
}

[Serializable]
public abstract class VariableReference<T, TH> : AVariableReference where TH : Variable<T>
{
	public bool useConstant = true;
	public T constantValue;
	public TH variable;

	public T Value
	{
		get { return useConstant ? constantValue : VariableValue; }
		// In variable mode the write goes to the shared asset, so validation, OnChange and saving
		// all apply.
		set
		{
			if (useConstant)
			{
				constantValue = value;
			}
			else
			{
				variable.Value = value;
			}
		}
	}

	/// <summary>
	/// A missing asset reads as default(T) instead of throwing.
	/// </summary>
	private T VariableValue => variable == null ? default : variable.Value;

	public override string StringValue
	{
		get => useConstant ? constantValue.ToString() : variable.StringValue;
	}

	public override string ToString()
	{
		return Value?.ToString() ?? "";
	}

	public static implicit operator T(VariableReference<T, TH> val)
	{
		// A null reference converts to default(T).
		return val != null ? val.Value : default;
	}
}
