using UnityEngine;

/// <summary>
/// Interface to messaging variables that can be turned into string
/// </summary>
public abstract class Printable : Triggerable
{
	/// <summary>
	/// Subclasses override this to show their value as text.
	/// </summary>
	public virtual string StringValue { get; } = "not-implemented";
}
