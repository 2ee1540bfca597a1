using UnityEngine;

/// <summary>
/// Base for every MonoBehavior that checks its serialized input at runtime.
/// Derived objects are required to override TestSerializedInput().
/// </summary>
public abstract class TestableBehavior : MonoBehaviour
{
    /// <summary>
    /// Test serialized input of current instance.
    /// </summary>
    /// <returns>
    /// true if everything is in order, false other wise.
    /// </returns>
    public abstract bool TestSerializedInput();
}
